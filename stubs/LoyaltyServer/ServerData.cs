// Stands in for the card's server: its data (cards, shops, gifts, promotions, promo codes) and the answer to each request.
using CoreTransmission.Entities;
using CoreTransmission.Entities.Responses;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using F = CoreTransmission.Entities.MessageRequest.Function_Type;

namespace LoyaltyServer
{
    public class Card
    {
        public long Number { get; set; }
        public string QR { get; set; }
        public bool Registered { get; set; }
        public bool Physical { get; set; }
        public long IDShop { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string Nickname { get; set; }
        public int Year { get; set; }
        public int Sex { get; set; }
        public string City { get; set; }
        public int GDPR { get; set; }
        public bool BlackList { get; set; }
        public bool Blocked { get; set; }
        // Why the card is blacklisted or blocked.
        public string Reason { get; set; }
        public double Points { get; set; }
        public DateTime LastUpdate { get; set; }
        public string GoogleID { get; set; }
        public List<Transaction> Operations { get; set; } = new List<Transaction>();
        public List<GiftRequest> GiftRequests { get; set; } = new List<GiftRequest>();

        // Where codes are sent: the phone, or the e-mail address when there is no phone.
        public string Contact => Norm(string.IsNullOrEmpty(Phone) ? Email : Phone);

        public bool HasContact(string contact) => contact != "" && (contact == Norm(Phone) || contact == Norm(Email));

        public static string Norm(string contact) => (contact ?? "").Trim().ToLowerInvariant();
    }

    public class PromoCode
    {
        public string Code { get; set; }
        public double Points { get; set; }
        public bool Used { get; set; }
    }

    public class ServerData
    {
        public List<Card> Cards { get; set; } = new List<Card>();
        public List<ShopInfo> Shops { get; set; } = new List<ShopInfo>();
        public List<GiftCategory> Categories { get; set; } = new List<GiftCategory>();
        public List<Gift> Gifts { get; set; } = new List<Gift>();
        public List<Promotion> Promotions { get; set; } = new List<Promotion>();
        public List<PromoCode> PromoCodes { get; set; } = new List<PromoCode>();

        // The last code "sent" by SMS or e-mail to each contact (trimmed, lower case).
        public Dictionary<string, string> Codes { get; } = new Dictionary<string, string>();
        // Push tokens sent for a contact that has no card.
        public Dictionary<string, string> Tokens { get; } = new Dictionary<string, string>();
        // The lowest app build accepted.
        public int Protocol { get; set; }

        public static ServerData Load(string path, int protocol)
        {
            var data = JsonConvert.DeserializeObject<ServerData>(File.ReadAllText(path));
            data.Protocol = protocol;
            return data;
        }

        public Card FindCard(string number) => Cards.FirstOrDefault(c => c.Number.ToString() == (number ?? "").Trim());

        public MessageObject Handle(MessageRequest request)
        {
            lock (this)
            {
                var card = FindCard(request.CardNumber);
                var reply = Answer(request, card, Card.Norm(request.PhoneNumber), request.Parameters?.FirstOrDefault()?.Trim() ?? "");
                reply.Protocol = Protocol;
                if (card != null && card.Blocked)
                {
                    reply.Valid = 0;
                    reply.Message = card.Reason;
                }
                return reply;
            }
        }

        private MessageObject Answer(MessageRequest request, Card card, string contact, string parameter)
        {
            switch (request.FunctionType)
            {
                case F.CheckCard:
                    return PreRegistration(card);
                case F.CheckQR:
                    return PreRegistration(Cards.FirstOrDefault(c => c.QR == parameter));
                case F.Login:
                    if (card == null || !card.Registered || !card.HasContact(contact))
                        return new LoginResponse { ErrorReason = "Numero di scheda o contatto non corretti" };
                    if (card.BlackList)
                        return User(card, card.Reason);
                    if (card.GDPR != 1)
                        return User(card, Send(card.Contact) + " Inseriscilo per dare il consenso alla privacy.");
                    return User(card, null);
                case F.InfoScheda:
                    if (card == null || !card.HasContact(contact))
                        return new LoginResponse { ErrorReason = "La scheda non risulta più associata a questo contatto" };
                    return User(card, null);
                case F.GDRPLaw:
                    if (card != null && Codes.TryGetValue(card.Contact, out var code) && code == parameter)
                    {
                        card.GDPR = 1;
                        return new GDPRResponse { Success = true, Message = "Consenso registrato, grazie" };
                    }
                    return new GDPRResponse { Message = "Il codice non è corretto" };
                case F.NewSMS:
                    if (card == null)
                        return new GDPRResponse { Message = "Scheda non valida" };
                    return new GDPRResponse { Success = true, Message = Send(card.Contact) };
                case F.Register:
                    if (Cards.Any(c => c.HasContact(contact)))
                        return new LoginResponse { ErrorReason = "Questo contatto è già registrato: accedi con la tua scheda" };
                    return new LoginResponse { Result = true, Message = Send(contact) };
                case F.FinalizeRegistration:
                    return Finalize(JsonConvert.DeserializeObject<NewUserRequest>(parameter), contact);
                case F.UpdateDeviceID:
                    card ??= Cards.FirstOrDefault(c => c.HasContact(contact));
                    if (card != null)
                        card.GoogleID = request.GoogleID;
                    else
                        Tokens[contact] = request.GoogleID;
                    Console.WriteLine($"Token of {card?.Number.ToString() ?? contact}: {request.GoogleID}");
                    return new ResultOK();
                case F.LoadTransactionsAndPromotion:
                    long.TryParse(parameter, out long startID);
                    return new TransactionResponse { list = card?.Operations.Where(t => t.ID > startID).ToList() ?? new List<Transaction>() };
                case F.NewPromotions:
                    return new PromotionResponse { list = Promotions.Where(p => p.DateTo >= DateTime.Today).ToList() };
                case F.GetGifts:
                    return new GiftListResponse { list = Gifts, categories = Categories };
                case F.GetShops:
                    return new ShopResponse { List = Shops };
                case F.GetMyGifts:
                    return new GiftRequestsResponse { list = card?.GiftRequests ?? new List<GiftRequest>() };
                case F.SendPromoCode:
                    return UsePromoCode(card, parameter.ToUpperInvariant().TrimEnd('-'));
                default:
                    return new ResultOK();
            }
        }

        private static CardPreRegistration PreRegistration(Card card)
        {
            if (card == null)
                return new CardPreRegistration { Message = "Scheda non valida" };
            return new CardPreRegistration
            {
                IsValid = true,
                IsRegistered = card.Registered,
                CardNumber = card.Number,
                IDShop = card.IDShop,
                IsPhysicalCard = card.Physical,
                LoginWithPhone = !string.IsNullOrEmpty(card.Phone),
                Message = card.Registered ? null : "Scheda non ancora registrata: inquadra il QR code della scheda per registrarti"
            };
        }

        private static UserResponse User(Card card, string message)
        {
            return new UserResponse
            {
                AnnoNascita = card.Year,
                BlackList = card.BlackList,
                Cognome = card.Nickname,
                Comune = card.City,
                Email = card.Email,
                GDPR = card.GDPR,
                LastUpdate = card.LastUpdate,
                QRStringNumber = card.QR,
                Sesso = card.Sex,
                TotPoint = card.Points,
                Message = message
            };
        }

        // "Sends" a new random code by SMS or e-mail: one line on the console.
        private string Send(string contact)
        {
            string code = Random.Shared.Next(1000, 10000).ToString();
            Codes[contact] = code;
            bool email = contact.Contains('@');
            Console.WriteLine($"{(email ? "E-mail" : "SMS")} a {contact}: codice {code}");
            return email ? "Ti abbiamo inviato il codice per e-mail." : "Ti abbiamo inviato il codice per SMS.";
        }

        private LoginResponse Finalize(NewUserRequest user, string contact)
        {
            if (user == null || !Codes.TryGetValue(contact, out var code) || code != user.ActivactionCode?.Trim())
                return new LoginResponse { ErrorReason = "Il codice non è corretto" };
            Codes.Remove(contact);

            var card = Cards.FirstOrDefault(c => c.Physical && !c.Registered && c.Number.ToString() == user.PhysicalCardNumber?.Trim());
            if (card == null)
            {
                card = new Card { Number = Cards.Max(c => c.Number) + 1, IDShop = user.IDShop };
                card.QR = "TLV-" + card.Number + "-" + Random.Shared.Next(100000, 1000000);
                Cards.Add(card);
            }
            card.Registered = true;
            card.Phone = user.LoginWithEmail == 1 ? null : contact;
            card.Email = user.LoginWithEmail == 1 ? contact : user.Email;
            card.Nickname = user.Nickname;
            card.Year = user.Year;
            card.Sex = user.Sex;
            card.City = user.City;
            card.GDPR = 1;
            card.LastUpdate = DateTime.Now;
            return new LoginResponse { Result = true, CardNumber = card.Number, GDPR = card.GDPR, DateTime = card.LastUpdate, Message = card.QR };
        }

        private PromotionalCodeResponse UsePromoCode(Card card, string text)
        {
            var code = PromoCodes.FirstOrDefault(p => p.Code == text);
            if (card == null || code == null)
                return new PromotionalCodeResponse { Message = "Codice non valido" };
            if (code.Used)
                return new PromotionalCodeResponse { Message = "Codice già utilizzato" };
            code.Used = true;
            card.Points += code.Points;
            card.LastUpdate = DateTime.Now;
            card.Operations.Add(new Transaction
            {
                ID = Cards.SelectMany(c => c.Operations).Select(t => t.ID).DefaultIfEmpty(0).Max() + 1,
                DateTime = card.LastUpdate,
                Punti = code.Points,
                Tipo = "Codice promozionale",
                Note = code.Code,
                Shop = "",
                IDType = 11
            });
            return new PromotionalCodeResponse { Result = true, Message = $"Codice accettato: hai ricevuto {code.Points} punti" };
        }
    }
}
