/*
 * Company session data with blank defaults and the SQL native client provider.
 * DatabaseWorkingAreaFilesPath joins DatabaseFilesPath with the same UI\WorkingArea suffix that
 * PathInfo uses.
 */
using System;

namespace SelteRix
{
    public class CompanyInfo
    {
        public string Code;
        public string Name;
        public string ConnectionString;
        public ClientDataProviders ClientDataProvider;
        public string Logo;
        public int FiscalNumber;
        public string Address;
        public string DatabaseFilesPath;
        public int CurrentYear;
        public string FiscalId;

        public CompanyInfo()
        {
            ClientDataProvider = ClientDataProviders.SqlNativeClientProvider; // default, unless the client has specifically configured to use another
            Code = Name = ConnectionString = Logo = Address = "";
            FiscalNumber = 0;
            DatabaseFilesPath = "";
            // The year is taken from the clock when the object is built and does not follow later
            // date changes.
            CurrentYear = DateTime.Now.Year;
        }

        public string DatabaseWorkingAreaFilesPath
        {
            get
            {
                // With an empty DatabaseFilesPath, Path.Combine returns only the relative suffix.
                return System.IO.Path.Combine(DatabaseFilesPath, PathInfo.WorkingAreaFilesPath);
            }
        }
    }
}
