/*
 * Holds the reply classes the server sends and the items they list. Each reply extends
 * MessageObject, so its Valid, Protocol and Message travel with it. A reply class is read back as
 * itself only if it is listed in MessageExtensions.ResponseTypes; otherwise it arrives as a plain
 * MessageObject. Each item class has a Clone that makes a shallow copy through MemberwiseClone.
 */
using System;
using System.Collections.Generic;

namespace CoreTransmission.Entities.Responses
{
    public class UserResponse : MessageObject
    {
        public int AnnoNascita { get; set; }
        public bool BlackList { get; set; }
        public string Cognome { get; set; }
        public string Comune { get; set; }
        public string Email { get; set; }
        public int GDPR { get; set; }
        public DateTime LastUpdate { get; set; }
        public string QRStringNumber { get; set; }
        public int Sesso { get; set; }
        public double TotPoint { get; set; }
    }

    public class LoginResponse : MessageObject
    {
        public bool Result { get; set; }
        public string ErrorReason { get; set; }
        public int GDPR { get; set; }
        public DateTime DateTime { get; set; }
        public long CardNumber { get; set; }
    }

    public class GDPRResponse : MessageObject
    {
        public bool Success { get; set; }
    }

    public class CardPreRegistration : MessageObject
    {
        public bool IsPhysicalCard { get; set; }
        public long CardNumber { get; set; }
        public bool IsValid { get; set; }
        public bool IsRegistered { get; set; }
        public bool LoginWithPhone { get; set; }
        public long IDShop { get; set; }
    }

    public class PromotionalCodeResponse : MessageObject
    {
        public bool Result { get; set; }
    }

    public class TransactionResponse : MessageObject
    {
        public List<Transaction> list { get; set; } = new List<Transaction>();
    }

    public class PromotionResponse : MessageObject
    {
        public List<Promotion> list { get; set; } = new List<Promotion>();
    }

    public class GiftRequestsResponse : MessageObject
    {
        public List<GiftRequest> list { get; set; } = new List<GiftRequest>();
    }

    public class GiftListResponse : MessageObject
    {
        public List<Gift> list { get; set; }
        public List<GiftCategory> categories { get; set; }

        /// <summary>
        /// Both lists exist before reading. With its default creation handling, Newtonsoft adds the
        /// JSON items into these same list objects instead of replacing them, so a reply that omits
        /// a field keeps an empty list.
        /// </summary>
        public GiftListResponse()
        {
            list = new List<Gift>();
            categories = new List<GiftCategory>();
        }
    }

    public class ShopResponse : MessageObject
    {
        /// <summary>
        /// This property is named List with a capital L, unlike the list properties of the other
        /// replies, so its JSON field is written as "List".
        /// </summary>
        public List<ShopInfo> List { get; set; }

        public ShopResponse()
        {
            List = new List<ShopInfo>();
        }
    }

    /// <summary>
    /// Carries nothing beyond the base Valid, Protocol, Message and its ObjectName, which is all a
    /// bare acknowledgement needs.
    /// </summary>
    public class ResultOK : MessageObject
    {
    }

    public class Transaction
    {
        public long ID { get; set; }
        public DateTime DateTime { get; set; }
        public double Punti { get; set; }
        public double Euro { get; set; }
        public string Tipo { get; set; }
        public string Note { get; set; }
        public string Shop { get; set; }
        public long IDShop { get; set; }
        public int IDType { get; set; }

        /// <summary>
        /// The copy duplicates the value fields and shares the strings. Strings cannot change, so
        /// the copy behaves as fully independent.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    public class Promotion
    {
        public long ID { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public double PuntiVinti { get; set; }
        public double EuroSpesi { get; set; }
        public int Tipo { get; set; }
        public string Descrizione { get; set; }
        public string PromoURL { get; set; }
        public string PromoImage { get; set; }
        public List<string> PromoImages { get; set; }

        /// <summary>
        /// The copy shares the PromoImages list with the original, so adding an image through
        /// either one shows in both.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    public class GiftCategory
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Note { get; set; }
        public string ImageUrl { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    public class Gift
    {
        public int ID { get; set; }
        public int IDCategory { get; set; }
        public string Category { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int GiftPoints { get; set; }
        public string GiftCode { get; set; }
        public string BigImg { get; set; }
        public string SmallImg { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    public class GiftRequest
    {
        public long ID { get; set; }
        public DateTime DateRequest { get; set; }
        public DateTime DateSent { get; set; }
        public int GiftPoints { get; set; }
        public int RequestPoints { get; set; }
        public string GiftCode { get; set; }
        public string Name { get; set; }
        public string Sent { get; set; }
        public string SmallImage { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    public class ShopInfo
    {
        public long ID { get; set; }
        public string Description { get; set; }
        public string City { get; set; }
        public string Address { get; set; }
        public string Type { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
        public int TabCount { get; set; }
        /// <summary>
        /// Starts as an empty array, so a shop whose JSON has no Tablets still yields a zero-length
        /// array rather than null.
        /// </summary>
        public Tablet[] Tablets { get; set; } = new Tablet[0];

        /// <summary>
        /// The copy shares the Tablets array, so changing a Tablet reached from the copy also
        /// changes the original shop's.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    public class Tablet
    {
        public long ID { get; set; }
        public double Ratio { get; set; }
        public DateTime StartPromo { get; set; }
        public DateTime EndPromo { get; set; }
        public string DaysOfWeekPromo { get; set; }
        public int Light { get; set; }
    }
}
