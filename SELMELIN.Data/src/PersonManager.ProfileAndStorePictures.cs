using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.IO;
using System.Drawing;
using SELMELIN.Utilities;
using SELMELIN.Data.Data_Helpers;

namespace SELMELIN.Data
{
    public partial class PersonManager
    {
        public bool SaveProfilePicture(string username, Stream instream)
        {
            try
            {
                instream.Position = 0;
                System.Drawing.Image fullsize = System.Drawing.Image.FromStream(instream);
                decimal multiplier = 0;
                int thumbheight = 0;
                int thumbwidth = 0;
                int iconheight = 0;

                int iconwidth = 0;
                if (fullsize.Height > fullsize.Width) // if the height is greater than the width, the the image is taller, so change the array numbers by the ratio to change the
                //size variable
                {
                    multiplier = (decimal)fullsize.Width / fullsize.Height;
                    thumbheight = 150;
                    thumbwidth = Math.Max(1, Convert.ToInt32(150 * multiplier));
                    iconheight = 30;
                    iconwidth = Math.Max(1, Convert.ToInt32(30 * multiplier));
                }
                else
                {
                    multiplier = (decimal)fullsize.Height / fullsize.Width;
                    // if the width is bigger than the height, the image is wider than taller so we need to change width by the multiplier (the width will be new width and height will be a divided number based on the the ratio)
                    thumbwidth = 150;
                    thumbheight = Math.Max(1, Convert.ToInt32(150 * multiplier));
                    iconheight = Math.Max(1, Convert.ToInt32(30 * multiplier));
                    iconwidth = 30;
                }
                Image thumbnail = fullsize.GetThumbnailImage(thumbwidth, thumbheight, null, IntPtr.Zero);
                Image icon = fullsize.GetThumbnailImage(iconwidth, iconheight, null, IntPtr.Zero);
                MemoryStream fullsizebyte = new MemoryStream();
                MemoryStream thumbnailbyte = new MemoryStream();
                thumbnail.Save(thumbnailbyte, System.Drawing.Imaging.ImageFormat.Png);
                icon.Save(fullsizebyte, System.Drawing.Imaging.ImageFormat.Png);
                byte[] instreambyte = new byte[instream.Length];
                byte[] thumbnailarray = new byte[thumbnailbyte.Length];
                byte[] iconarray = new byte[fullsizebyte.Length];

                instream.Position = 0;
                thumbnailbyte.Position = 0;
                fullsizebyte.Position = 0;

                instream.Read(instreambyte, 0, Convert.ToInt32(instream.Length));
                thumbnailbyte.Read(thumbnailarray, 0, Convert.ToInt32(thumbnailbyte.Length));
                fullsizebyte.Read(iconarray, 0, Convert.ToInt32(fullsizebyte.Length));

                int personId = GetIDfromUsername(username);
                var images = db.person_image.Where(o => o.person_id == personId).FirstOrDefault();
                if (images != null)
                {
                    images.image = instreambyte;
                    images.image_thumbnail = thumbnailarray;
                    images.image_icon = iconarray;
                }
                else
                {
                    var newImages = new EntityModels.person_image() { image = instreambyte, image_thumbnail = thumbnailarray, image_icon = iconarray, person_id = personId, username = username };
                    db.person_image.Add(newImages);
                }
                db.SaveChanges();
                return true;
            }
            catch(Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:profileManager:SaveProfilePicture", username);
                return false;
            }
        }

        public List<byte[]> SaveStoreProfilePicture(string store_id, Stream instream)
        {
            List<byte[]> returnValue = new List<byte[]>();
            try
            {
                instream.Position = 0;
                System.Drawing.Image fullsize = System.Drawing.Image.FromStream(instream);
                decimal multiplier = 0;
                int thumbheight = 0;
                int thumbwidth = 0;
                if (fullsize.Height > fullsize.Width) // if the height is greater than the width, the the image is taller, so change the array numbers by the ratio to change the
                //size variable
                {
                    multiplier = (decimal)fullsize.Width / fullsize.Height;
                    thumbheight = 150;
                    thumbwidth = Math.Max(1, Convert.ToInt32(150 * multiplier));
                }
                else
                {
                    multiplier = (decimal)fullsize.Height / fullsize.Width;
                    // if the width is bigger than the height, the image is wider than taller so we need to change width by the multiplier (the width will be new width and height will be a divided number based on the the ratio)
                    thumbwidth = 150;
                    thumbheight = Math.Max(1, Convert.ToInt32(150 * multiplier));
                }
                Image thumbnail = fullsize.GetThumbnailImage(thumbwidth, thumbheight, null, IntPtr.Zero);
                MemoryStream thumbnailbyte = new MemoryStream();
                thumbnail.Save(thumbnailbyte, System.Drawing.Imaging.ImageFormat.Png);
                byte[] instreambyte = new byte[instream.Length];
                byte[] thumbnailarray = new byte[thumbnailbyte.Length];

                instream.Position = 0;
                thumbnailbyte.Position = 0;

                instream.Read(instreambyte, 0, Convert.ToInt32(instream.Length));
                thumbnailbyte.Read(thumbnailarray, 0, Convert.ToInt32(thumbnailbyte.Length));

                using (var connection = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    POCOs.Company.CompanyStoreProfile storeprofile = new POCOs.Company.CompanyStoreProfile();
                    storeprofile.image = instreambyte;
                    storeprofile.image_thumbnail = thumbnailarray;
                    string query = string.Format(@"update company_store_profile set (image, image_thumbnail) = (decode('{0}','base64'),decode('{1}','base64')) where store_id = '{2}'", Convert.ToBase64String(instreambyte), Convert.ToBase64String(thumbnailarray), store_id?.Replace("'", "''"));
                    connection.Query<POCOs.Company.CompanyStoreProfile>(query);
                }
                returnValue.Add(instreambyte);
                returnValue.Add(thumbnailarray);
                return returnValue;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:profileManager:SaveProfilePicture", store_id);
                return returnValue;
            }
        }

        public List<byte[]> SaveStoreBackgroundImage(string store_id, Stream instream)
        {
            List<byte[]> returnValue = new List<byte[]>();
            try
            {
                instream.Position = 0;
                System.Drawing.Image fullsize = System.Drawing.Image.FromStream(instream);
                decimal multiplier = 0;
                int thumbheight = 0;
                int thumbwidth = 0;
                if (fullsize.Height > fullsize.Width) // if the height is greater than the width, the the image is taller, so change the array numbers by the ratio to change the
                //size variable
                {
                    multiplier = (decimal)fullsize.Width / fullsize.Height;
                    thumbheight = 150;
                    thumbwidth = Math.Max(1, Convert.ToInt32(150 * multiplier));
                }
                else
                {
                    multiplier = (decimal)fullsize.Height / fullsize.Width;
                    // if the width is bigger than the height, the image is wider than taller so we need to change width by the multiplier (the width will be new width and height will be a divided number based on the the ratio)
                    thumbwidth = 150;
                    thumbheight = Math.Max(1, Convert.ToInt32(150 * multiplier));
                }
                Image thumbnail = fullsize.GetThumbnailImage(thumbwidth, thumbheight, null, IntPtr.Zero);
                MemoryStream thumbnailbyte = new MemoryStream();
                thumbnail.Save(thumbnailbyte, System.Drawing.Imaging.ImageFormat.Png);
                byte[] instreambyte = new byte[instream.Length];
                byte[] thumbnailarray = new byte[thumbnailbyte.Length];

                instream.Position = 0;
                thumbnailbyte.Position = 0;

                instream.Read(instreambyte, 0, Convert.ToInt32(instream.Length));
                thumbnailbyte.Read(thumbnailarray, 0, Convert.ToInt32(thumbnailbyte.Length));

                using (var connection = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    POCOs.Company.CompanyStoreProfile storeprofile = new POCOs.Company.CompanyStoreProfile();
                    storeprofile.image = instreambyte;
                    storeprofile.image_thumbnail = thumbnailarray;
                    string query = string.Format(@"update company_store_profile set (image_background, image_thumbnail_background) = (decode('{0}','base64'),decode('{1}','base64')) where store_id = '{2}'", Convert.ToBase64String(instreambyte), Convert.ToBase64String(thumbnailarray), store_id?.Replace("'", "''"));
                    connection.Query<POCOs.Company.CompanyStoreProfile>(query);
                }
                returnValue.Add(instreambyte);
                returnValue.Add(thumbnailarray);
                return returnValue;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:profileManager:SaveProfilePicture", store_id);
                return returnValue;
            }
        }
    }
}
