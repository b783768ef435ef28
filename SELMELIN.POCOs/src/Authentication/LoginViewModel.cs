namespace SELMELIN.POCOs.Authentication
{
    /// <summary>
    /// POCO for handling user login
    /// </summary>
    public class LoginViewModel
    {
        /// <summary>
        /// Username
        /// </summary>
        public string username { get; set; }

        /// <summary>
        /// Password
        /// </summary>
        public string password { get; set; }

        /// <summary>
        /// Remember me or not
        /// </summary>
        public bool remember_me { get; set; }
    }

}
