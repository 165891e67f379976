/*
 * The agent of every document type that has no picture of its own: it makes no thumbnail, so the
 * item keeps its type's icon.
 */
using System.Drawing;

namespace Sage.DigitalArchive.Model
{
    public class DocTypeAgent : IDocTypeAgent
    {
        public virtual Image CreateThumbail(string file)
        {
            return null;
        }

        public virtual Image CreateThumbail(byte[] thumbnailData)
        {
            return null;
        }
    }
}
