/*
 * Provides database access for CompanyManager: store and email lookups tied to today's salesman
 * targets, company general settings, active media sources, users' mobile device records, and the
 * company's login background image. Each method opens its own SQLExecute from
 * ConnectionHelpers.GetConnectionInfo(), runs either formatted SQL text or a generic Select,
 * Insert, UpSert or Delete, and disposes the connection before returning. Every failure is caught
 * inside the method and turned into a sentinel value: −1, null, false or an empty list. All but
 * the three store lookups also log the failure through ErrorHandler. GetGeneralSettings falls back
 * to CreateEmptyObject when no settings row exists, and AddUpdateIMEICodes hands each entry to
 * AddUpdateIMEI. SaveBackgroundImage and DeleteCustomImage write the image columns that
 * GetImageBackground reads.
 */
using System;
using System.Collections.Generic;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Dapper;
using System.Linq;
using Binarytree.Data.Enums;
using SELMELIN.POCOs;
using SELMELIN.Data.Data_Helpers;
using System.Dynamic;
using System.IO;
using System.Web;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using SELMELIN.POCOs.Company;

namespace SELMELIN.Data
{
    public partial class CompanyManager
    {
        /// <summary>
        /// Getting the initial id for current store to check EOD-eligibility. Might also be used to check if a store is opened for today at all
        /// </summary>
        /// <param name="uname">Username of login user</param>
        public int GetCompanyTodayStoreIdByUsername(string uname)
        {
            // The try covers both the query and the [0] index, so an empty result also ends in the
            // catch. The caller therefore gets −1 both when the user has no store today and when
            // the database call fails.
            try
            {
                // A store qualifies only if a salesman-target row dated current_date links it to
                // the employee whose person row has this username. A null username becomes empty
                // text, and single quotes are doubled so the value stays inside the SQL string
                // literal.
                string query = String.Format("SELECT csp.store_id FROM company_store_profile csp " +
                    "INNER JOIN company_stores cs  ON csp.store_id = cs.store_id " +
                    "INNER JOIN company_store_salesman_target csst ON csst.trndate = current_date AND csst.store = cs.store_code " +
                    "INNER JOIN person p ON csst.employee = p.employee_code AND p.username = '{0}'", (uname ?? "").Replace("'", "''"));
                int store_id = 0;
                using (SQLExecute instance = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // If the user has target rows in several stores today, only the first returned
                    // store_id is used.
                    store_id = instance.Query<int>(query)[0];
                }
                return store_id;
            }
            catch (Exception)
            {

                return -1;
            }

        }
        /// <summary>
        /// gives email of company for that particular employee
        /// </summary>
        /// <param name="employee_code">Employee to look for</param>
        public string GetCompanyStoreEmailByEmployeeCode(string employee_code)
        {
            try
            {
                // The email comes from the store where this employee has a salesman-target row for
                // current_date. The employee code is quote-doubled the same way as the username
                // above.
                string query = String.Format("SELECT email FROM company_store_profile csp " +
                    "INNER JOIN company_stores cs  ON csp.store_id = cs.store_id " +
                    "INNER JOIN company_store_salesman_target csst ON csst.trndate = current_date AND csst.store = cs.store_code AND csst.employee = '{0}'", (employee_code ?? "").Replace("'", "''"));
                dynamic data = new ExpandoObject();
                using (SQLExecute instance = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    data = instance.Query<string>(query);
                }
                // Only the first email is returned. An empty result, or a result that is not a
                // List<string>, throws here and becomes null in the catch.
                return (data as List<string>).ToList()[0];
            }
            catch (Exception)
            {

                return null;
            }
        }

        /// <summary>
        /// Gets the email of company for a specific store
        /// </summary>
        /// <param name="store_id">The store for which email is required</param>
        public string GetCompanyStoreEmailByStoreId(string store_id)
        {
            try
            {
                // The id is parsed to a long before it is placed in the SQL text. For example,
                // "42" becomes WHERE csp.store_id = 42. Null or non-numeric input throws here.
                string query = String.Format("SELECT email FROM company_store_profile csp " +
                    "WHERE csp.store_id = {0}", long.Parse(store_id));
                dynamic data = new ExpandoObject();
                using (SQLExecute instance = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    data = instance.Query<string>(query);
                }
                return (data as List<string>).ToList()[0];
            }
            catch (Exception)
            {
                // Null covers a bad id, a missing row and a database error alike, with no logging.
                return null;
            }
        }

        /// <summary>
        /// Creates a new object for company general settings with default values
        /// </summary>
        /// <param name="LoginUser">Login user whose company and id are used</param>
        private GeneralSettings CreateEmptyObject(LoginInfo LoginUser)
        {
            // Both team names default to "Team". The login user's person_id fills both the
            // creating and the last-updating user, and local now fills both dates. company_id is
            // taken from the login user, not from any argument.
            return 
                    new GeneralSettings()
                    {
                        team_name = "Team",
                        team_name_2 = "Team",
                        create_user = LoginUser.person_id,
                        last_user = LoginUser.person_id,
                        last_update = DateTime.Now,
                        company_id = LoginUser.company,
                        create_date = DateTime.Now
                    };
        }

        /// <summary>
        /// Only rows flagged active for the given company are returned. On error the message is
        /// logged and an empty list comes back instead of null, so callers can enumerate the result
        /// without a null check.
        /// </summary>
        public List<CompanyMediaSource> GetCompanyMediaSources(int companyID)
        {
            try
            {
                string query =
                    String.Format("SELECT * FROM company_media_source WHERE active=true AND company_id={0};",
                    companyID);
                using (SQLExecute instance = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return instance.Query<CompanyMediaSource>(query).ToList();
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:GetCompanyMediaSources", companyID.ToString());
                return new List<CompanyMediaSource>();
            }
        }

        /// <summary>
        /// Gets general settings for the company from the DB, creating default ones if none exist
        /// </summary>
        public GeneralSettings GetGeneralSettings(int company_id, LoginInfo loginUser)
        {
            try
            {
                // The request is a single page of up to ten rows. Its only filter is company_id
                // equals the requested id, and quickFilter is set to an empty list rather than
                // left unset.
                PagingExtender pagingExt =
            new PagingExtender()
            {
                totalPages = 1,
                totalRows = 1,
                pageIndex = 0,
                pageSize = 10,
                filter =
                    new List<FilterNode>
                    {
                        new FilterNode("", "", "", "")
                        {
                            key = "company_id",
                            mark = "equals",
                            value = company_id.ToString()
                        }
                    },
                quickFilter = new List<FilterNode>()
            };

                GeneralSettings settings = new GeneralSettings();
                using (SQLExecute instance = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // A null result means the company has no settings row yet. In that case the
                    // defaults from CreateEmptyObject are inserted, and whatever Insert returns is
                    // passed back. Because those defaults take company_id from loginUser, that
                    // user's company should match company_id, or the new row belongs to a
                    // different company.
                    settings = instance.Select<GeneralSettings>(pagingExt.GetExtender<GeneralSettings>(), true);
                    if (settings != null)
                    {
                        return settings;
                    }
                    else
                    {
                        return instance.Insert(CreateEmptyObject(loginUser));
                    }
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:GetScopeType", company_id.ToString());
                // Callers must handle null, which means the select or the insert threw.
                return null;
            }
        }
        public bool SaveGeneralSettings(GeneralSettings settingsInfo, LoginInfo LoginUser)
        {
            try
            {
                // last_user and last_update are also set on the caller's object, so the caller
                // sees the new values. The database row, however, gets its timestamp from now() on
                // the server.
                settingsInfo.last_user = LoginUser.person_id;
                settingsInfo.last_update = DateTime.Now;
                // Only the two team names and the last-user fields are written; all other
                // properties of settingsInfo are ignored. Quotes in the names are doubled. The row
                // is matched by settingsInfo.company_id, not by the login user's company.
                string updTeamNameFields = string.Format("UPDATE company_general_settings SET team_name = '{0}' , " +
                                                    "team_name_2 = '{1}' , last_user = {2} , last_update = now() " +
                                                    "WHERE company_id = {3}",
                                                    (settingsInfo.team_name ?? "").Replace("'", "''"), (settingsInfo.team_name_2 ?? "").Replace("'", "''"), settingsInfo.last_user, settingsInfo.company_id);
                dynamic data = new ExpandoObject();
                using (SQLExecute instance = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    instance.Query<string>(updTeamNameFields);
                }
                // True means the statement ran without throwing, even if no row matched the
                // company_id.
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:updateTeamName", settingsInfo.team_name);
                return false;

            }
        }
        public CompanyUsersMobileDevices AddUpdateIMEI(CompanyUsersMobileDevices IMEIEntry)
        {
            try
            {
                // A table_id of zero or less marks the entry as new, so create_date is stamped
                // only then. last_update is stamped on every call.
                if (IMEIEntry.table_id <= 0)
                {
                    IMEIEntry.create_date = DateTime.Now;
                }

                using (var instance = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    IMEIEntry.last_update = DateTime.Now;

                    // UpSert decides between insert and update. Its returned entity is passed
                    // back, and null is returned after a logged failure.
                    return instance.UpSert<CompanyUsersMobileDevices>(IMEIEntry);
                }
            }

            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:AddUpdateIMEI", "Table_id: "
                    + IMEIEntry + " | Exception: " + e.Message);
                return null;
            }
        }
        public List<CompanyUsersMobileDevices> AddUpdateIMEICodes(List<CompanyUsersMobileDevices> IMEIEntries)
        {
            try
            {
                List<CompanyUsersMobileDevices> IMEIlist = new List<CompanyUsersMobileDevices>();
                using (var instance = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Each entry goes through AddUpdateIMEI, which opens its own connection and
                    // catches its own errors. Failed entries return null and are skipped, so the
                    // result keeps input order but can be shorter than the input. For example,
                    // three entries with one failure yield two.
                    foreach (CompanyUsersMobileDevices IMEIEntry in IMEIEntries)
                    {
                        CompanyUsersMobileDevices _imeidevices = AddUpdateIMEI(IMEIEntry);
                        if (_imeidevices != null)
                        {
                            IMEIlist.Add(_imeidevices);
                        }
                    }
                    // A null input list throws in the loop, so the method logs the error and
                    // returns null instead of a list.
                    return IMEIlist;
                }
            }

            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:AddUpdateIMEIs", "Table_id: "
                    + IMEIEntries + " | Exception: " + e.Message);
                return null;
            }
        }

        public bool DeleteIMEI(CompanyUsersMobileDevices IMEIEntry)
        {
            try
            {
                PagingExtender pagingExt =
                    new PagingExtender()
                    {
                        totalPages = 1,
                        totalRows = 1,
                        pageIndex = 0,
                        pageSize = 10,
                    };
                pagingExt.filter =
                    new List<FilterNode>
                    {
                        new FilterNode("", "", "", "")
                        {
                            key = "table_id",
                            mark = "equals",
                            value = IMEIEntry.table_id.ToString()
                        }
                    };
                pagingExt.sort = new List<SortNode>();
                pagingExt.quickFilter = new List<FilterNode>();
                using (SQLExecute instance = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The row is removed by passing the entry itself to Delete, and its boolean
                    // result is returned. Any exception is logged and reported as false.
                    return instance.Delete<CompanyUsersMobileDevices>(IMEIEntry);
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:IMEImanager:DeleteIMEI",
                     "Table_id: " + IMEIEntry.table_id);
                return false;
            }

        }


        #region LoginImage


        /// <summary>
        /// Gets the login background thumbnail of the company from Database, or the default image if none is set
        /// </summary>
        /// <param name="company_id">Company whose image we want to get</param>
        public Stream GetImageBackground(int company_id)
        {
            try
            {
                // The whole settings row is read, and both image columns are used below.
                string query = String.Format("SELECT * FROM company_general_settings WHERE company_id = {0}", company_id);
                dynamic data = new ExpandoObject();
                using (SQLExecute instance = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    data = instance.Query<dynamic>(query);
                }
                // A non-empty image_background means a custom image is set. In that case the
                // stored thumbnail bytes are copied into a new MemoryStream. A missing row or a
                // NULL column throws and yields null.
                if ((data[0].image_background).Length > 0)
                {
                    MemoryStream mem = new MemoryStream();
                    mem.Write(data[0].image_thumbnail, 0, data[0].image_thumbnail.Length);
                    // The stream is rewound so the caller reads from the first byte rather than
                    // from the end of what was just written.
                    mem.Position = 0;
                    return mem;

                }

                // With no custom image, for example after DeleteCustomImage stored empty bytes,
                // the bundled default thumbnail under the application base directory is opened
                // read-only. The caller owns and must dispose whichever stream is returned.
                return new FileStream(AppDomain.CurrentDomain.BaseDirectory.ToString() + "/Images/airplaneThumbnail.jpg", FileMode.Open, FileAccess.Read);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:profileManager:GetProfilePicture", "");

                return null;
            }
        }
        public List<byte[]> SaveBackgroundImage(int company_id, Stream instream)
        {
            List<byte[]> images = new List<byte[]>();

            try
            {
                // The stream is rewound before decoding, because the caller may have left it at
                // the end. It is rewound again later, before the raw bytes are copied.
                instream.Position = 0;
                Image img = Image.FromStream(instream);

                int h = 0; int w = 0; decimal factor = 0M;

                // The factor is the short side over the long side, so it is at most 1; the long
                // side becomes 180 and the short side is scaled by the factor. For example, a
                // 1200x800 image gives factor 0.667 and a 180x120 thumbnail.
                if (img.Height > img.Width)
                {
                    factor = (decimal)img.Width / img.Height;
                    h = 180;
                    w = Convert.ToInt32(180 * factor);
                }
                else
                {
                    factor = (decimal)img.Height / img.Width;
                    h = Convert.ToInt32(180 * factor);
                    w = 180;
                }

                // The null callback and zero pointer fill GetThumbnailImage's required abort
                // parameters. The thumbnail is then encoded as PNG, whatever the input format was.
                Image thumbnail = img.GetThumbnailImage(w, h, null, new System.IntPtr());
                MemoryStream thumbmem = new MemoryStream();
                thumbnail.Save(thumbmem, ImageFormat.Png);
                // Both buffers are sized to the full stream lengths. A length beyond int range
                // makes Convert.ToInt32 throw, which lands in the catch.
                byte[] instreamArray = new byte[instream.Length];
                byte[] thumbStreamArray = new byte[thumbmem.Length];

                instream.Position = 0; thumbmem.Position = 0;

                instream.Read(instreamArray, 0, Convert.ToInt32(instream.Length));
                thumbmem.Read(thumbStreamArray, 0, Convert.ToInt32(thumbmem.Length));
                using (SQLExecute instance = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Both byte arrays travel as base64 text, and PostgreSQL's decode(...,
                    // 'base64') turns them back into binary before storing them in the two columns
                    // of this company's row.
                    string query = String.Format("UPDATE company_general_settings SET " +
                            "(image_background, image_thumbnail) = (decode('{0}','base64'),decode('{1}','base64')) " +
                            "where company_id = '{2}'"
                            , Convert.ToBase64String(instreamArray), Convert.ToBase64String(thumbStreamArray), company_id);
                    instance.Query<int>(query);
                }
                // The order is fixed: the original image at index 0, then the thumbnail at index
                // 1. These are added only after the update succeeds, so a failure returns an empty
                // list.
                images.Add(instreamArray);
                images.Add(thumbStreamArray);

                return images;
            }
            catch (Exception e)
            {

                ErrorHandler.ErrorLog(e.Message, "Data:profileManager:SaveProfilePicture", "");
                return images;
            }
        }

        /// <summary>
        /// Clears the custom login background image of the current user's company
        /// </summary>
        public bool DeleteCustomImage()
        {
            // The company comes from the current profile's login user rather than a parameter.
            // This read sits outside the try, so a failure here is not caught.
            var company_id = CurrentProfile.LoginUser.company;
            // The zero-length array sets both image columns to empty binary values.
            // GetImageBackground then sees length 0 and serves the default image.
            byte[] i = new byte[0];
            try
            {
                using (SQLExecute instance = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    string query = String.Format("UPDATE company_general_settings SET " +
                            "(image_background, image_thumbnail) = (decode('{0}','base64'),decode('{1}','base64')) " +
                            "where company_id = '{2}'"
                            , Convert.ToBase64String(i)
                            , Convert.ToBase64String(i)
                            , company_id);
                    instance.NonQuery(query);
                    // True is returned once NonQuery completes without throwing, regardless of how
                    // many rows were updated.
                    return true;

                }
            }
            catch (Exception e)
            {

                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:GetScopeType", company_id.ToString());
                return false;
            }
        }




        #endregion
    }
}
