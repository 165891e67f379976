/*
 * Loads an id-to-text table from Localization.<language>.xml in a fixed resources folder under the
 * common program files directory, and answers lookups with numbered placeholders filled in. Run
 * must be called first. Until it succeeds, every lookup returns the resource id name with a /????
 * suffix instead of text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;

namespace SelteRix
{
    internal class Localizer
    {
        private Dictionary<int, string> _ResourceStrings;
        private bool _Loaded;
        /// <summary>
        /// Set by Run from the shell's application language, even when loading fails.
        /// </summary>
        private string _LanguageCode;

        public Localizer()
        {
            _ResourceStrings = new Dictionary<int, string>();
        }

        public string LanguageCode 
        {
            get { return _LanguageCode; }
        }

        public string GetResourceString(WorkingAreaShell.LocalizationResourceIds resourceId, params string[] resourceParameters)
        {
            string localized = "";
            if (_Loaded)
            {
                int key = (int)resourceId;
                // An id missing from a loaded table gives an empty string.
                if (_ResourceStrings.ContainsKey(key))
                {
                    localized = _ResourceStrings[key];
                    // Placeholder %n takes the nth argument: Page %1 of %2 with 3 and 7 becomes
                    // Page 3 of 7. Extra arguments are ignored, and unmatched placeholders stay as
                    // they are.
                    for (int i = 0; i < resourceParameters.Length; i++)
                    {
                        localized = localized.Replace("%" + (i + 1).ToString(), resourceParameters[i]);
                    }
                }
            }
            else
            {
                #region For Software Certification (i.e. no Localization resources XML file is loaded)

                // Control only exit on error from displaying localized strings. For the cert mode, that's OK and doesn't think of this as an error condition: we
                // just display the resource code. When not in cert mode the "Localization.PTG.xml" resources file should be there.. and it is, otherwise the 
                // general initialization process should have errored and stopped anyway.
                localized = resourceId.ToString() + "/????";

                #endregion
            }
            return localized;
        }

        public void Run(IShell runningShell)
        {
            try
            {
                _LanguageCode = runningShell.Context.ApplicationInfo.LanguageCode;
                string localizationFile = System.IO.Path.Combine(System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"Sage\2070\UI\Resources"), "Localization." + _LanguageCode + ".xml");
                XmlDocument doc = new XmlDocument();
                doc.Load(localizationFile);
                // Entries are the children of the document element's last child, and each needs an
                // integer resId attribute and a ResString attribute.
                foreach (XmlNode resNode in doc.DocumentElement.LastChild.ChildNodes)
                {
                    int key = int.Parse(resNode.Attributes["resId"].Value);
                    // A duplicate resId makes Dictionary.Add throw; the catch then leaves the
                    // localizer unloaded, with the entries read so far kept.
                    _ResourceStrings.Add(key, resNode.Attributes["ResString"].Value);
                }
                _Loaded = true;
            }
            catch (Exception)
            {
                // A missing file, bad XML or a bad attribute all end here, so lookups fall back to
                // id names instead of failing.
                _Loaded = false;
                #region For Software Certification, LocalizationResources are not expected and not available

                // Control only exit on error from displaying localized strings. For the cert mode, that's OK and doesn't think of this as an error condition: we
                // just display the resource code. When not in cert mode the "Localization.PTG.xml" resources file should be there.. and it is, otherwise the 
                // general initialization process should have errored and stopped anyway.

                #endregion
            }
        }

        public void Dispose()
        {
            _ResourceStrings.Clear();
            // The shell rebuilds the shared localizer only when the language differs, so a
            // disposed (emptied) one must not match any language.
            _LanguageCode = null;
        }
    }
}
