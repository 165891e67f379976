/*
 * Exception carrying a localized message and an optional inner exception for news load failures.
 */
using System;

namespace SelteRix
{
    public class NewsGadgetException : Exception
    {
        public NewsGadgetException(string message)
            : base(message)
        {
        }

        public NewsGadgetException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
