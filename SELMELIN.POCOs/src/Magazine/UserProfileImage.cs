namespace SELMELIN.POCOs.Magazine
{
    /// <summary>
    /// A person's profile picture as the page shows it: the person and the picture as a base64 or data-URL string.
    /// </summary>
    public class UserProfileImage
    {
        public int user_id { get; set; }
        public string image { get; set; }
    }
}
