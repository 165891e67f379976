/*
 * Wraps a user ID that is set only by the constructor and returned by ToString.
 */
using System;

namespace Sage.DigitalArchive.Model
{
    public class DocSession
    {
        #region Properties
        public String UserID { get; private set; }
        #endregion

        public DocSession(String userID)
        {
            UserID = userID;
        }

        public override String ToString()
        {
            return UserID;
        }
    }
}
