/*
 * Defines the contract every document handler meets: sign a file with the certificate that has the
 * given hex serial number, and validate a file's signatures. Both report the outcome as a bool.
 */
namespace SyroLin
{
    internal interface IDocumentSecurity
    {
        bool PKISign(string documentPath, string certSerialNumber);
        bool PKIValidate(string documentPath);
    }
}
