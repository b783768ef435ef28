/*
 * Returns a background image stream for a store, trying three sources in turn: the store's profile
 * row, then the general settings of the logged-in user's company, then a bundled image file under
 * the application's base directory. At each stage, whether the base directory path contains
 * "Store" chooses the full-size image over the thumbnail. Any exception is logged with the store
 * id, and the method returns null. The stream comes back open and positioned at zero, for the
 * caller to read and dispose.
 */
using Binarytree.Data;
using C1.C1Excel;
using Dapper;
using Newtonsoft.Json.Linq;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using RestSharp;
using System;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Drawing.Drawing2D;

namespace SELMELIN.Data
{
    public partial class PersonManager
    {
        public Stream GetTeamBackground(string store_id)
        {
            int company_id = CurrentProfile.LoginUser.company;
            string backgroundImagePath = AppDomain.CurrentDomain.BaseDirectory.ToString();
            try
            {
                // long.Parse throws on a non-numeric store_id, which ends in the catch block and a
                // null result.
                string sql = string.Format(@"SELECT * FROM company_store_profile WHERE store_id = {0}", long.Parse(store_id));
                dynamic settingResponse = new ExpandoObject();
                using (var exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    settingResponse = exec.Query<dynamic>(sql);
                }
                // The store row is used only if it exists and has a non-empty full-size image. Its
                // thumbnail is not checked, yet the thumbnail may be what gets written below.
                if (settingResponse.Count > 0 && settingResponse[0].image_background != null && settingResponse[0].image_background.Length != 0)
                {
                    var stream = new MemoryStream();
                    // The base directory path acts as the switch: a path containing "Store" gets
                    // the full-size image, and any other path gets the thumbnail column.
                    if (backgroundImagePath.Contains("Store"))
                    {
                        stream.Write(settingResponse[0].image_background, 0, settingResponse[0].image_background.Length);
                    }
                    else
                    {
                        stream.Write(settingResponse[0].image_thumbnail_background, 0, settingResponse[0].image_thumbnail_background.Length);
                    }

                    // Write leaves the position at the end, so without this rewind a reader would
                    // get zero bytes.
                    stream.Position = 0;
                    return stream;
                }
                else
                {
                    string sqlCompany = string.Format(@"SELECT * FROM company_general_settings WHERE company_id = {0}", company_id);

                    dynamic companySettingResponse = new ExpandoObject();
                    using (var exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        companySettingResponse = exec.Query<dynamic>(sqlCompany);
                    }
                    // Only the company's full-size image length decides this branch, even when the
                    // thumbnail is what gets written.
                    if (companySettingResponse[0].image_background.Length != 0)
                    {
                        var stream = new MemoryStream();
                        if (backgroundImagePath.Contains("Store"))
                        {
                            stream.Write(companySettingResponse[0].image_background, 0, companySettingResponse[0].image_background.Length);
                        }
                        else
                        {
                            stream.Write(companySettingResponse[0].image_thumbnail, 0, companySettingResponse[0].image_thumbnail.Length);
                        }

                        stream.Position = 0;
                        return stream;
                    }
                    else
                    {
                        if (backgroundImagePath.Contains("Store"))
                        {
                            backgroundImagePath += "/Images/airplane.jpg";
                        }
                        else
                        {
                            backgroundImagePath += "/Images/airplaneThumbnail.jpg";
                        }
                        // A missing or unreadable file throws here, and the catch block turns that
                        // into null.
                        return new FileStream(backgroundImagePath, FileMode.Open, FileAccess.Read);
                    }
                }                
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:profileManager:GetProfilePicture", store_id);
                return null;
            }
        }
    }
}
