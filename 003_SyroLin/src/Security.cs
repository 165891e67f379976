/*
 * Static entry point that sends signing and validation to a document handler chosen by Factory.
 * The class is hidden from COM, so COM clients reach it through PDFSigner.
 */
using System.Runtime.InteropServices;

namespace SyroLin
{
    [ComVisibleAttribute(false)]
    public class Security 
    {
        public static bool PKISign(string documentPath, string certSerialNumber)
        {
            return Factory(documentPath).PKISign(documentPath, certSerialNumber);
        }

        public static bool PKIValidate(string documentPath)
        {
            return Factory(documentPath).PKIValidate(documentPath);
        }

        /// <summary>
        /// The file argument is not read: every call gets a new PDFSecurity.
        /// </summary>
        private static IDocumentSecurity Factory(string file)
        {
            return new PDFSecurity();
        }
    }
}
