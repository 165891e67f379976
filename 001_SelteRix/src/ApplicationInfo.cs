/*
 * Application identity and language, with ApplicationPrefix building the dotted prefix used in
 * configuration file names.
 */
namespace SelteRix
{
    public class ApplicationInfo
    {
        public string Code;
        public string SubCode;
        public string Name;
        public string LanguageCode;

        public ApplicationInfo()
        {
            Code = SubCode = Name = "";
            LanguageCode = "PTG";
        }

        public string ApplicationPrefix()
        {
            return ApplicationPrefix(LanguageCode);
        }

        public string ApplicationPrefix(string languageSubCode)
        {
            // SubCode is used instead of Code when it is set, and a non-empty language is
            // appended: Code AB with language PTG gives AB.PTG, and an empty language gives AB.
            string prefix = Code;
            if (SubCode != "")
            {
                prefix = SubCode;
            }
            if (languageSubCode != "")
            {
                prefix = prefix + "." + languageSubCode;
            }
            return prefix;
        }
    }
}
