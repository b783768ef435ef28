namespace SELMELIN.Data
{
    /// <summary>
    /// The signed-in user of the current request, read from CurrentProfile.LoginUser; outside a
    /// request (no login) the ids are 0 and the texts empty.
    /// </summary>
    public static class SessionInfo
    {
        public static int person_id
        {
            get { return CurrentProfile.LoginUser == null ? 0 : CurrentProfile.LoginUser.person_id; }
        }

        public static int company_id
        {
            get { return CurrentProfile.LoginUser == null ? 0 : CurrentProfile.LoginUser.company; }
        }

        public static string username
        {
            get { return CurrentProfile.LoginUser == null ? "" : CurrentProfile.LoginUser.username; }
        }

        public static string language
        {
            get { return CurrentProfile.LoginUser == null ? "" : CurrentProfile.LoginUser.language; }
        }
    }
}
