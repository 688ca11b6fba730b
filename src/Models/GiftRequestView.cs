/*
 * Cell wrapper for a gift request, built from the request's Clone(), that turns its name, dates,
 * points and code into display strings.
 */
using CoreTransmission.Entities.Responses;

namespace Telvitra.Models
{
    public class GiftRequestView : IModelView
    {
        public GiftRequest Request { get; private set; }

        public GiftRequestView(GiftRequest request)
        {
            Request = request.Clone() as GiftRequest;
        }

        public string Title => "Richieste Regalo";

        /// <summary>
        /// Interpolating the ?? result gives an empty string, not null, when Name is missing.
        /// </summary>
        public string FirstLine => $"{Request.Name ?? ""}";

        public string SecondLine => $"{Request.DateRequest:dd/MM/yyyy HH:mm}";

        /// <summary>
        /// Only the exact string "SI" in Sent counts as processed and shows the sent date; any
        /// other value, null included, gives the not-yet-processed text.
        /// </summary>
        public string Evasione => Request.Sent == "SI"
                                    ? $"Richiesta elaborata il {Request.DateSent:dd/MM/yyyy}"
                                    : $"Richiesta regalo non ancora elaborata";

        public string Details => $"Punti richiesti: {Request.GiftPoints} Codice: {Request.GiftCode}";

        public string SmallImage => Request.SmallImage;

        public string RequiredPoints => string.Format("{0}", Request.GiftPoints);

        public string GiftCode => Request.GiftCode ?? "";
    }
}
