/*
 * The agent of the image document type: it scales the picture, read from a file or from the
 * document's bytes, down to a thumbnail that keeps its proportions. Data that is no readable
 * picture gives null, so the item keeps the type's icon.
 */
using System;
using System.Drawing;
using System.IO;

namespace Sage.DigitalArchive.Model
{
    public class DocTypeImageAgent : DocTypeAgent
    {
        /// <summary>
        /// Largest width or height of a thumbnail, in pixels.
        /// </summary>
        public const int ThumbnailSize = 96;

        public override Image CreateThumbail(string file)
        {
            try
            {
                using (Image image = Image.FromFile(file))
                {
                    return CreateThumbail(image);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(this.ToString() + ":" + ex.Message);
                return null;
            }
        }

        public override Image CreateThumbail(byte[] thumbnailData)
        {
            try
            {
                using (MemoryStream data = new MemoryStream(thumbnailData))
                using (Image image = Image.FromStream(data))
                {
                    return CreateThumbail(image);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(this.ToString() + ":" + ex.Message);
                return null;
            }
        }

        private static Image CreateThumbail(Image image)
        {
            float scale = Math.Min(1f, (float)ThumbnailSize / Math.Max(image.Width, image.Height));
            Bitmap thumbnail = new Bitmap(Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale)));

            using (Graphics g = Graphics.FromImage(thumbnail))
            {
                g.Clear(Color.White);
                g.DrawImage(image, 0, 0, thumbnail.Width, thumbnail.Height);
            }
            return thumbnail;
        }
    }
}
