/*
 * Contract for producing a thumbnail Image from either a file path or stored thumbnail bytes.
 */
using System.Drawing;
using System.Drawing.Imaging;


namespace Sage.DigitalArchive.Model
{
    /// <summary>
    /// Representa as funcionalidades do agente responsável pelo manuseio de objetos em um repositório associado.
    /// </summary>
    public interface IDocTypeAgent
    {
        Image CreateThumbail(string file);
        Image CreateThumbail(byte[] thumbnailData);
    }
}
