/*
 * Declares the event data for a link-triggered command (caption, command id, data) and the
 * exception gadgets raise, with an optional inner exception.
 */
using System;

namespace SelteRix
{
    internal class ExecuteEventArgs : EventArgs
    {
        public string LinkCaption;
        public string CommandId;
        public string CommandData;
    }

    public class DataSetGadgetException : Exception
    {
        public DataSetGadgetException(string message)
            : base(message)
        {
        }
        public DataSetGadgetException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
