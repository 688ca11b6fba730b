/*
 * Cell model for a points transaction, built from its Clone(). Its type is both the title and the
 * second line, its time, points and euros form the first line, and its type code picks the
 * background colour.
 */
using System;
using CoreTransmission.Entities.Responses;

namespace Telvitra.Models
{
    public class TransactionView : IModelView
    {
        public Transaction Transaction { get; private set; }

        public TransactionView()
        {
        }

        public TransactionView(Transaction transaction)
        {
            Transaction = transaction.Clone() as Transaction;
        }

        public override string ToString()
        {
            return Transaction.ID.ToString();
        }

        public string SecondLine => Transaction.Tipo;

        /// <summary>
        /// Time and numbers use the current culture's default formatting.
        /// </summary>
        public string FirstLine => $"{Transaction.DateTime}    Punti: {Transaction.Punti}   Euro: {Transaction.Euro}";

        public string Title => SecondLine;

        public string BackgroundColor => getBackgroundColor();

        /// <summary>
        /// Each listed IDType maps to a fixed colour, given as hex or as a named colour; for
        /// example, 5 gives #0668c9, and an unlisted code such as 2 falls back to LightGray.
        /// </summary>
        private string getBackgroundColor()
        {
            switch (Transaction.IDType)
            {
                case 0: return "#FFFFFE";
                case 1: return "#b5c906";
                case 4: return "CadetBlue";
                case 5: return "#0668c9"; // Deep Blue
                case 11: return "#81c906";
                case 12: return "CadetBlue";
                default: return "LightGray";
            }
        }
    }
}
