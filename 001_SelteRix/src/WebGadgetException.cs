/*
 * Exception for web gadget errors, carrying a message and, optionally, the exception that caused
 * it.
 */
using System;
using System.Windows.Forms;

namespace SelteRix
{
    public class WebGadgetException : Exception
    {
        #region Constructors

        public WebGadgetException(string message) : base(message) { }
        public WebGadgetException(string message, System.Exception innerException) : base(message, innerException) { }

        #endregion
    }
}
