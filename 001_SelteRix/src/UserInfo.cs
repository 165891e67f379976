/*
 * Holds the signed-in user's name, group and display name, all starting as empty strings.
 */
namespace SelteRix
{
    public class UserInfo
    {
        public string UserName;      // essential identification
        public string UserGroup;
        public string DisplayName;

        public UserInfo()
        {
            UserName = UserGroup = DisplayName = "";
        }
    }
}
