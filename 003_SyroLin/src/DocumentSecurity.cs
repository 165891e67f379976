/*
 * Abstract base that implements IDocumentSecurity by leaving both operations abstract, so concrete
 * document handlers can derive from it.
 */
namespace SyroLin
{
    internal abstract class DocumentSecurity: IDocumentSecurity
    {
        public abstract bool PKISign(string documentPath, string certSerialNumber);

        public abstract bool PKIValidate(string documentPath);
    }
}
