/*
 * Defines the JSON shapes that pass between app and server. A MessageRequest carries a
 * Function_Type, device data, parameters and identity fields to the server, and every reply
 * derives from MessageObject, whose ObjectName tells the reader which class to deserialize into.
 * Both sides use Newtonsoft.Json, so the property names here are the wire field names. A
 * NewUserRequest travels as a JSON string inside MessageRequest.Parameters.
 */
using Newtonsoft.Json;

namespace CoreTransmission.Entities
{
    public interface IMessageObject
    {
        string ObjectName { get; }
    }

    // Base of every server reply; ObjectName tells the client which reply class to read.
    public class MessageObject : IMessageObject
    {
        /// <summary>
        /// The value comes from the runtime type, so a LoginResponse serializes with ObjectName
        /// "LoginResponse". The property has no setter, so deserializing skips the incoming value.
        /// </summary>
        public string ObjectName => GetType().Name;
        /// <summary>
        /// Valid starts at 1 and becomes 0 only where a reply sets it.
        /// </summary>
        public int Valid { get; set; } = 1;
        public int Protocol { get; set; }
        public string Message { get; set; }

        public string ToJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class MessageRequest
    {
        /// <summary>
        /// Newtonsoft writes enums as numbers by default, so Login goes out as 0. Reordering or
        /// inserting members changes what an existing number means to the other side.
        /// </summary>
        public enum Function_Type
        {
            Login,
            InfoScheda,
            UpdateDeviceID,
            LoadTransactionsAndPromotion,
            NewPromotions,
            GDRPLaw,
            NewSMS,
            GetGifts,
            GetShops,
            GetMyGifts,
            SendPromoCode,
            Register,
            FinalizeRegistration,
            CheckQR,
            CheckCard,
            UpdateShopOrder
        }

        public class InfoDevice
        {
            public string Model { get; set; }
            public string DeviceName { get; set; }
            public string Manufacturer { get; set; }
            public string OSVersion { get; set; }
            public string Idiom { get; set; }
            public string DeviceType { get; set; }
            public string Platform { get; set; }
        }

        public Function_Type FunctionType { get; set; }
        public InfoDevice Device { get; set; }
        public string[] Parameters { get; set; }
        public string PhoneNumber { get; set; }
        public string GoogleID { get; set; }
        public string CardNumber { get; set; }
        public string AppType { get; set; }
        public string AppVersion { get; set; }

        public string ToJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class NewUserRequest
    {
        public string PhysicalCardNumber { get; set; }
        public long IDShop { get; set; }
        public string Nickname { get; set; }
        public int Year { get; set; }
        public int Sex { get; set; }
        public int Promotions { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        public string Cellulare { get; set; }
        public string Email { get; set; }
        public int LoginWithEmail { get; set; }
        public string ActivactionCode { get; set; }
        public string GoogleID { get; set; }

        // The request travels as one parameter, its own JSON, which the server reads back into a NewUserRequest.
        public string[] GetParameters()
        {
            return new[] { JsonConvert.SerializeObject(this) };
        }
    }
}
