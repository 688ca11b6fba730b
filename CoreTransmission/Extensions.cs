/*
 * Turns a reply's JSON back into a typed object. ToObjectResult reads only the ObjectName field,
 * looks it up among the known response classes, and then deserializes the whole text as that
 * class.
 */
using CoreTransmission.Entities;
using CoreTransmission.Entities.Responses;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CoreTransmission
{
    public static class MessageExtensions
    {
        private static readonly Type[] ResponseTypes =
        {
            typeof(UserResponse), typeof(LoginResponse), typeof(GDPRResponse), typeof(ShopResponse),
            typeof(CardPreRegistration), typeof(TransactionResponse), typeof(PromotionResponse),
            typeof(GiftListResponse), typeof(GiftRequestsResponse), typeof(PromotionalCodeResponse), typeof(ResultOK)
        };

        // A reply's JSON as the response class its ObjectName names; a plain MessageObject for any other name.
        public static IMessageObject ToObjectResult(this string json)
        {
            // Text that is not a JSON object makes JObject.Parse throw. A missing ObjectName gives
            // a null name, which matches no type and falls back to MessageObject.
            var name = (string)JObject.Parse(json)["ObjectName"];
            var type = ResponseTypes.FirstOrDefault(t => t.Name == name) ?? typeof(MessageObject);
            return (IMessageObject)JsonConvert.DeserializeObject(json, type);
        }

        public static string GetStringFromArraySegment(this IEnumerable<byte> bytes)
        {
            return Encoding.UTF8.GetString(bytes.ToArray());
        }
    }
}
