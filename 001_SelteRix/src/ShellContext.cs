/*
 * Groups the path, company, user, application and license details for a session, creating each
 * with its defaults.
 */
namespace SelteRix
{
    public class ShellContext
    {
        public PathInfo PathInfo;
        public CompanyInfo CompanyInfo;
        public UserInfo UserInfo;
        public ApplicationInfo ApplicationInfo;
        public LicenseInfo LicenseInfo;

        public ShellContext()
        {
            this.PathInfo = new PathInfo();
            this.CompanyInfo = new CompanyInfo();
            this.UserInfo = new UserInfo();
            this.ApplicationInfo = new ApplicationInfo();
            this.LicenseInfo = new LicenseInfo();
            // The custom files path, the current directory at this point, is copied only once, so
            // later changes to PathInfo.CustomFilesPath do not reach the company.
            this.CompanyInfo.DatabaseFilesPath = PathInfo.CustomFilesPath;
        }

        public void Dispose()
        {
        }
    }
}
