/*
 * Profile image for a loyalty user. It splits an uploaded file's name at the last dot into a name
 * and an extension, and reads the file's bytes.
 */
using System;
using System.Web;

namespace SELMELIN.POCOs.Loyalty
{
    public class LoyaltyUserProfileImage
    {
        public int  person_id { get; set; }
        public string loyalty_id { get; set; }
        public string image_name { get; set; }
        public string image_extension { get; set; }
        public byte[] image_data { get; set; }

        public LoyaltyUserProfileImage() { }

        public LoyaltyUserProfileImage(int personID, string loyaltyID, HttpPostedFile image)
        {
            this.person_id = personID;
            this.loyalty_id = loyaltyID;
            // LastIndexOf finds the last dot. "photo.large.png" gives name "photo.large" and
            // extension "png". "README" (index -1) keeps the whole name with an empty extension.
            // ".png" gives an empty name.
            int dotIndex = image.FileName.LastIndexOf('.');
            this.image_name = dotIndex >= 0 ? image.FileName.Substring(0, dotIndex) : image.FileName;
            this.image_extension = dotIndex >= 0 ? image.FileName.Substring(dotIndex + 1) : string.Empty;
            // Disposing the reader closes image.InputStream. ReadBytes may return fewer than
            // ContentLength bytes if the stream is shorter.
            using (var binaryReader = new System.IO.BinaryReader(image.InputStream))
            {
                this.image_data = binaryReader.ReadBytes(image.ContentLength);
            }
        }
    }
}
