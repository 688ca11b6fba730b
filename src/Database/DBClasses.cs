/*
 * Defines the SQLite row types for the app's local cache, each mapped to a named table with a
 * primary key that InsertOrReplace and Get rely on. Most types copy themselves field by field from
 * a transport entity through a constructor, and several convert back through a To... method, so a
 * field added to one side must be added to both. Where defined, Equals compares ID only. CompareTo
 * sets the order List.Sort gives when SqlLiteCtrl reads rows back: newest first for transactions
 * and gift requests, by name or description for categories and shops, and by points for gifts.
 */
using CoreTransmission.Entities.Responses;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;

namespace Telvitra.Database
{
    /// <summary>
    /// Holds the single stored user; SqlLiteCtrl stores it under ID 1.
    /// </summary>
    [Table("User")]
    public class DBUser : ICloneable
    {
        [PrimaryKey]
        public int ID { get; set; }
        public string Cognome { get; set; }
        public int AnnoNascita { get; set; }
        public string Comune { get; set; }
        public int Sesso { get; set; }
        public string Email { get; set; }
        public int GDPR { get; set; }
        public string SchedaNumber { get; set; }
        public string QRStringNumber { get; set; }
        public string Cellulare { get; set; }
        public bool BlackList { get; set; }
        public double TotPoint { get; set; }
        public DateTime LastUpdate { get; set; }
        public string GoogleUUID { get; set; }
        public string AppBuildNumber { get; set; }

        /// <summary>
        /// Shallow copy; every member is a value type or a string, so the copy shares no mutable
        /// state.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Builds a row from a server response, but takes phone number, card number and push ID
        /// from the arguments rather than the response. ID is left at 0 and AppBuildNumber unset;
        /// SaveUserInfo sets the ID to 1 when storing.
        /// </summary>
        public static DBUser GetFrom(UserResponse converted, string Cellulare, string CardNumber, string GoogleUUID)
        {
            return new DBUser
            {
                AnnoNascita = converted.AnnoNascita,
                BlackList = converted.BlackList,
                Cellulare = Cellulare,
                Cognome = converted.Cognome,
                Comune = converted.Comune,
                Email = converted.Email,
                GDPR = converted.GDPR,
                GoogleUUID = GoogleUUID,
                LastUpdate = converted.LastUpdate,
                QRStringNumber = converted.QRStringNumber,
                SchedaNumber = CardNumber,
                Sesso = converted.Sesso,
                TotPoint = converted.TotPoint
            };
        }
    }

    /// <summary>
    /// A cached points transaction; IDShop also feeds the shop lists built by
    /// SqlLiteCtrl.GetBuyLists.
    /// </summary>
    [Table("Transaction")]
    public class DBTransaction : IEquatable<DBTransaction>, IComparable<DBTransaction>
    {
        /// <summary>
        /// The server's transaction ID; InsertOrReplace uses it, so saving the same transaction
        /// again updates its row instead of adding one.
        /// </summary>
        [PrimaryKey]
        public long ID { get; set; }
        public DateTime DateTime { get; set; }
        public double Punti { get; set; }
        public double Euro { get; set; }
        public string Tipo { get; set; }
        public string Note { get; set; }
        public string Shop { get; set; }
        public long IDShop { get; set; }
        public int IDType { get; set; }

        public DBTransaction()
        {
        }

        public DBTransaction(Transaction transaction)
        {
            this.ID = transaction.ID;
            this.DateTime = transaction.DateTime;
            this.Punti = transaction.Punti;
            this.Euro = transaction.Euro;
            this.Tipo = transaction.Tipo;
            this.Note = transaction.Note;
            this.Shop = transaction.Shop;
            this.IDShop = transaction.IDShop;
            this.IDType = transaction.IDType;
        }

        /// <summary>
        /// Two rows are equal when their IDs match, whatever their other fields hold.
        /// </summary>
        public bool Equals(DBTransaction other)
        {
            if (other == null) return false;

            if (other.ID == this.ID)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Compares other to this rather than this to other, which reverses the order: for this at
        /// 10:00 and other at 09:00 the result is negative, so Sort puts the newer row first. A
        /// null other counts as smaller.
        /// </summary>
        public int CompareTo(DBTransaction other)
        {
            if (other == null) return 1;

            return other.DateTime.CompareTo(DateTime);
        }
    }

    [Table("Promotion")]
    public class DBPromotion : ICloneable
    {
        [PrimaryKey]
        public long ID { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public double PuntiVinti { get; set; }
        public double EuroSpesi { get; set; }
        public int Tipo { get; set; }
        public string Descrizione { get; set; }
        public string PromoURL { get; set; }
        public string PromoImage { get; set; }
        /// <summary>
        /// SQLiteNetExtensions serializes the list into the text column named here, since SQLite
        /// has no list type.
        /// </summary>
        [TextBlob("PromoImagesBlobbed")]
        public List<string> PromoImages { get; set; }




        public DBPromotion()
        {
        }

        /// <summary>
        /// PromoURL and the images are stored here, though SqlLiteCtrl.GetPromotions does not copy
        /// them back into Promotion.
        /// </summary>
        public DBPromotion(Promotion promotion)
        {
            this.ID = promotion.ID;
            this.DateFrom = promotion.DateFrom;
            this.DateTo = promotion.DateTo;
            this.PuntiVinti = promotion.PuntiVinti;
            this.EuroSpesi = promotion.EuroSpesi;
            this.Tipo = promotion.Tipo;
            this.Descrizione = promotion.Descrizione;
            this.PromoURL = promotion.PromoURL;
            this.PromoImage = promotion.PromoImage;
            // Assigns the same list object, not a copy, so changes to it show in both.
            this.PromoImages = promotion.PromoImages;


        }

        /// <summary>
        /// Shallow copy: the clone shares the same PromoImages list.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Has no conversion constructor; SqlLiteCtrl stores and deletes these objects as given.
    /// </summary>
    [Table("Notification")]
    public class DBPushNotification : ICloneable
    {
        [PrimaryKey]
        public long ID { get; set; }
        public DateTime ReceivedDate { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string Image { get; set; }
        public string PromoID { get; set; }
        public string PromoCode { get; set; }
        public bool WasOpen { get; set; }

        /// <summary>
        /// Shallow copy; every member is a value type or a string.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// The constructor and ToGiftCategory copy the same four fields, so a save and load round trip
    /// keeps every column.
    /// </summary>
    [Table("GiftCategory")]
    public class DBGiftCategory : IEquatable<DBGiftCategory>, IComparable<DBGiftCategory>
    {

        [PrimaryKey]
        public int ID { get; set; }
        public string Name { get; set; }
        public string Note { get; set; }
        public string ImageUrl { get; set; }

        public DBGiftCategory()
        {
        }
        public DBGiftCategory(GiftCategory giftCategory)
        {
            this.ID = giftCategory.ID;
            this.Name = giftCategory.Name;
            this.ImageUrl = giftCategory.ImageUrl;
            this.Note = giftCategory.Note;
        }

        public GiftCategory ToGiftCategory()
        {
            return new GiftCategory()
            {
                ID = ID,
                ImageUrl = ImageUrl,
                Name = Name,
                Note = Note
            };
        }

        public bool Equals(DBGiftCategory other)
        {
            if (other == null) return false;

            if (other.ID == this.ID)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Orders by Name alphabetically ignoring case, e.g. 'alimentari' before 'Bevande'; a null
        /// Name sorts before any other name.
        /// </summary>
        public int CompareTo(DBGiftCategory other)
        {
            if (other == null) return 1;

            return string.Compare(Name ,other.Name, StringComparison.OrdinalIgnoreCase);
        }
    }

    [Table("Gift")]
    public class DBGift : IEquatable<DBGift>, IComparable<DBGift>
    {
        [PrimaryKey]
        public int ID { get; set; }
        public int IDCategory { get; set; }
        public string Category { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int GiftPoints { get; set; }
        public string GiftCode { get; set; }
        public string BigImg { get; set; }
        public string SmallImg { get; set; }

        public DBGift()
        {
        }

        public DBGift(Gift gift)
        {
            ID = gift.ID;
            IDCategory = gift.IDCategory;
            Category = gift.Category;
            Name = gift.Name;
            Description = gift.Description;
            GiftPoints = gift.GiftPoints;
            GiftCode = gift.GiftCode;
            BigImg = gift.BigImg;
            SmallImg = gift.SmallImg;
        }

        /// <summary>
        /// Copies all nine stored columns back into a Gift.
        /// </summary>
        public Gift ToGift()
        {
            return new Gift
            {
                ID = ID,
                IDCategory = IDCategory,
                Category = Category,
                Name = Name,
                Description = Description,
                GiftPoints = GiftPoints,
                GiftCode = GiftCode,
                BigImg = BigImg,
                SmallImg = SmallImg
            };
        }

        public bool Equals(DBGift other)
        {
            if (other == null) return false;

            if (other.ID == this.ID)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Ascending by GiftPoints, so a 100-point gift sorts before a 250-point one; List.Sort
        /// keeps no set order among equal points.
        /// </summary>
        public int CompareTo(DBGift other)
        {
            if (other == null) return 1;

            return GiftPoints.CompareTo(other.GiftPoints);
        }
    }

    [Table("GiftRequest")]
    public class DBGiftRequest : ICloneable, IEquatable<DBGiftRequest>, IComparable<DBGiftRequest>
    {
        [PrimaryKey]
        public long ID { get; set; }
        public DateTime DateRequest { get; set; }
        public DateTime DateSent { get; set; }
        public int GiftPoints { get; set; }
        public int RequestPoints { get; set; }
        public string GiftCode { get; set; }
        public string Name { get; set; }
        public string Sent { get; set; }
        public string SmallImage { get; set; }

        public DBGiftRequest()
        {
        }

        public DBGiftRequest(GiftRequest gift)
        {
            ID = gift.ID;
            DateRequest = gift.DateRequest;
            DateSent = gift.DateSent;
            GiftPoints = gift.GiftPoints;
            RequestPoints = gift.RequestPoints;
            GiftCode = gift.GiftCode;
            Name = gift.Name;
            Sent = gift.Sent;
            SmallImage = gift.SmallImage;
        }

        public GiftRequest ToGiftRequest()
        {
            return new GiftRequest
            {
                DateRequest = DateRequest,
                DateSent = DateSent,
                GiftCode = GiftCode,
                GiftPoints = GiftPoints,
                ID = ID,
                Name = Name,
                RequestPoints = RequestPoints,
                Sent = Sent,
                SmallImage = SmallImage,
            };
        }

        /// <summary>
        /// Shallow copy; every member is a value type or a string.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public bool Equals(DBGiftRequest other)
        {
            if (other == null) return false;

            if (other.ID == this.ID)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Newest DateRequest first, using the same reversed comparison as DBTransaction.
        /// </summary>
        public int CompareTo(DBGiftRequest other)
        {
            if (other == null) return 1;
            return other.DateRequest.CompareTo(DateRequest);
        }
    }


    [Table("Shop")]
    public class DBShop : IEquatable<DBShop>, IComparable<DBShop>
    {
        [PrimaryKey]
        public long ID { get; set; }
        public string Description { get; set; }
        public string City { get; set; }
        public string Address { get; set; }
        public string Type { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
        public int TabCount { get; set; }

        public DBShop()
        {
        }
        public DBShop(ShopInfo shopInfo)
        {
            ID = shopInfo.ID;
            Description = shopInfo.Description;
            City = shopInfo.City;
            Address = shopInfo.Address;
            Type = shopInfo.Type;
            Lat = shopInfo.Lat;
            Lon = shopInfo.Lon;
            TabCount = shopInfo.TabCount;
        }

        /// <summary>
        /// Tablets are not set here; GetCurrentShops attaches them afterwards.
        /// </summary>
        public ShopInfo ToShopInfo()
        {
            return new ShopInfo
            {
                ID = ID,
                Description = Description,
                City = City,
                Address = Address,
                Type = Type,
                Lat = Lat,
                Lon = Lon,
                TabCount = TabCount
            };
        }

        public bool Equals(DBShop other)
        {
            if (other == null) return false;

            if (other.ID == this.ID)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Orders shops by Description ignoring case; this is the order GetCurrentShops returns.
        /// </summary>
        public int CompareTo(DBShop other)
        {
            if (other == null) return 1;

            return string.Compare(Description, other.Description, StringComparison.OrdinalIgnoreCase);
        }

    }

    /// <summary>
    /// Tablet rows are linked to their shop only through IDShop, which SqlLiteCtrl.GetCurrentShops
    /// uses to group them back under each shop.
    /// </summary>
    [Table("Tablet")]
    public class DBTablet
    {
        [PrimaryKey]
        public long ID { get; set; }
        public long IDShop { get; set; }

        public double Ratio { get; set; }
        public DateTime StartPromo { get; set; }
        public DateTime EndPromo { get; set; }
        public string DaysOfWeekPromo { get; set; }
        public int Light { get; set; }

        public DBTablet()
        {
        }

        /// <summary>
        /// The shop ID comes from the caller, not from the Tablet, and ToTablet does not set it
        /// back.
        /// </summary>
        public DBTablet(Tablet tablet, long IDShop)
        {
            ID = tablet.ID;
            this.IDShop = IDShop;
            Ratio = tablet.Ratio;
            StartPromo = tablet.StartPromo;
            EndPromo = tablet.EndPromo;
            DaysOfWeekPromo = tablet.DaysOfWeekPromo;
            Light = tablet.Light;
        }

        public Tablet ToTablet()
        {
            return new Tablet
            {
                ID = ID,
                Ratio = Ratio,
                StartPromo = StartPromo,
                EndPromo = EndPromo,
                DaysOfWeekPromo = DaysOfWeekPromo,
                Light = Light,
            };
        }

    }

    /// <summary>
    /// Items of a shopping list, grouped by IDShop: 0 for the general list, otherwise a shop ID
    /// taken from GetBuyLists.
    /// </summary>
    [Table("BuyListItem")]
    public class DBBuyListItem
    {
        [PrimaryKey]
        public string ID { get; set; }
        public long IDShop { get; set; }
        public string Description { get; set; }
        public bool Completed { get; set; }
    }
}
