/*
 * Strongly typed access to Properties/Resources.resx: the unlock message and hash, the T-SQL
 * scripts that create the SQL Server document store, the XSLT of the history reports and the
 * document-type pictures.
 */
namespace Sage.DigitalArchive.Properties
{
    using System;

    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("Sage.DigitalArchive.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string UNLOCK_MSG
        {
            get { return ResourceManager.GetString("UNLOCK_MSG", resourceCulture); }
        }

        internal static string UNLOCK_MD5
        {
            get { return ResourceManager.GetString("UNLOCK_MD5", resourceCulture); }
        }

        internal static string CDOCStore
        {
            get { return ResourceManager.GetString("CDOCStore", resourceCulture); }
        }

        internal static string CDOCStore_v2
        {
            get { return ResourceManager.GetString("CDOCStore_v2", resourceCulture); }
        }

        internal static string CDOCStore_v3
        {
            get { return ResourceManager.GetString("CDOCStore_v3", resourceCulture); }
        }

        internal static string ItemLogReportPT
        {
            get { return ResourceManager.GetString("ItemLogReportPT", resourceCulture); }
        }

        internal static string ItemLogReportESP
        {
            get { return ResourceManager.GetString("ItemLogReportESP", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap icon_generic
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("icon_generic", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap icon_acrobat
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("icon_acrobat", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap icon_word
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("icon_word", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap icon_excel
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("icon_excel", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap icon_powerpoint
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("icon_powerpoint", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap icon_access2007
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("icon_access2007", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap icon_project
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("icon_project", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap icon_visio
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("icon_visio", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap icon_rtf
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("icon_rtf", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap icon_text
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("icon_text", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap icon_image
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("icon_image", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap icon_xml
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("icon_xml", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap icon_zip
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("icon_zip", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap icon_ps
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("icon_ps", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap icon_source
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("icon_source", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap icon_video
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("icon_video", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap icon_audio
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("icon_audio", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap drop
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("drop", resourceCulture))); }
        }
    }
}
