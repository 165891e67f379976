/*
 * Internal contract: sign a document path with a certificate serial, and validate a path.
 */
namespace SyroLin
{   
     interface IDocumentSecurity
    {
        bool PKISign(string documentPath, string certSerialNumber);

        bool PKIValidate(string documentPath);       
    }
}
