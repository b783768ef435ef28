/*
 * Issues, looks up and consumes time-limited store access codes, finds mobile devices by IMEI, and
 * lists a user's linked and unlinked external logins. GenerateStoreInfo builds a SystemStoreInfo
 * with two expiry times from company settings and stores it through SaveSystemStoreInfo.
 * GetSystemStoreInfo and GetSystemStoreInfoByCode find records by company, store and the first
 * seven characters of the code. HandleQuestionnaireQRScan joins GetUserByIMEI and
 * GetSystemStoreInfoByCode, stamping an unused, unexpired record with the scanning device's person
 * and saving it again. Each database call opens its own SQLExecute from the connection helper
 * rather than using the injected context.
 */
using SELMELIN.Data;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using System.Collections.Generic;
using System.Linq;
using System;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security;
using System.Web;
using System.Configuration;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;
using System.Collections;
using System.Dynamic;
using System.Security.Principal;

namespace SELMELIN.Data
{
    public class AuthenticationManager
    {
        private ApplicationSignInManager _signInManager;
        private ApplicationUserManager _userManager;
        private IAuthenticationManager _authMng;

        private ApplicationDbContext db { get; set; }

        /// <summary>
        /// Reads the user manager, sign-in manager and authentication manager from the OWIN context
        /// of HttpContext.Current, so it must be built during an active web request; the passed
        /// context is kept only for CompanyManager.
        /// </summary>
        public AuthenticationManager(ApplicationDbContext dbCtx)
        {
            _userManager = HttpContext.Current.GetOwinContext().Get<ApplicationUserManager>();
            _signInManager = HttpContext.Current.GetOwinContext().Get<ApplicationSignInManager>();
            _authMng = HttpContext.Current.GetOwinContext().Authentication;
            db = dbCtx;
        }

        /// <summary>
        /// Expiry times count from one shared timestamp, e.g. creation at T with qr_expire_minutes
        /// 5 and qr_expire_usage_minutes 30 gives expire_date T+5 and expire_usage_date T+30.
        /// </summary>
        public SystemStoreInfo GenerateStoreInfo(int store_id, int company_id, int person_id)
        {
            var CManager = new CompanyManager(db);
            var CompanySetting = CManager.GetCompanySettingsInfo(company_id);
            // Both windows stay at one minute when the company has no settings row.
            int minutes = 1;
            int usage_min = 1;
            if (CompanySetting != null)
            {
                minutes = CompanySetting.qr_expire_minutes;
                usage_min = CompanySetting.qr_expire_usage_minutes;
            }
            var uniqueId = Guid.NewGuid().ToString();
            var date = DateTime.Now;
            var expire_date = (date).AddMinutes(minutes);
            var expire_usage_date = (date).AddMinutes(usage_min);
            // store_info_id 0 and used_person_id left at its default make the record new and
            // unused, which the later used_person_id == 0 checks depend on.
            var info = new SystemStoreInfo
            {
                store_info_id = 0,
                unique_id = uniqueId,
                company_id = company_id,
                store_id = store_id,
                create_date =  date,
                create_person_id = person_id,
                expire_date =  expire_date,
                expire_usage_date = expire_usage_date
            };
            // Returns null instead of the saved record if the upsert throws.
            return SaveSystemStoreInfo(info);
        }

        public SystemStoreInfo SaveSystemStoreInfo(SystemStoreInfo info) {
            try
            {
                using (var DB = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {

                    return DB.UpSert(info);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so callers see only a null result.
                ErrorHandler.ErrorLog(ex.Message, "Data:AuthenticationManager:SaveSystemStoreInfo", "");
                return null;
            }
        }

        /// <summary>
        /// Returns at most one matching record, or null if nothing matches or any step throws.
        /// </summary>
        public SystemStoreInfo GetSystemStoreInfo(string password, int company_id, int store_id, int person_id)
        {
            try
            {
                PagingExtender x = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode
                        {
                            key= "company_id", mark = "equals", value = company_id.ToString()
                        },
                        new FilterNode
                        {
                            key= "store_id", mark = "equals", value = store_id.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                // A password equal to the QROverrideCode setting skips the lookup and returns a
                // newly generated record for this store.
                if (password != ConfigurationManager.AppSettings["QROverrideCode"])
                {
                    
                    if (!String.IsNullOrEmpty(password))
                    {
                        // Matching uses only the first seven characters, so a password shorter
                        // than seven throws here and the catch returns null.
                        x.filter.Add(new FilterNode { key = "unique_id", mark = "like", value = password.ToString().Substring(0, 7) });
                    }
                }
                else {
                    return GenerateStoreInfo(store_id, company_id, person_id);
                }
                dynamic data = new ExpandoObject();
                using (var db = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // With false the select yields a list, which is cast and narrowed below.
                    data = db.Select<SystemStoreInfo>(x.GetExtender<SystemStoreInfo>(dbType.PostgreSQL), false);
                }
                var datalist = (data as List<SystemStoreInfo>).ToList();
                if (!String.IsNullOrEmpty(password)){
                    // With a password, only records not yet used by anyone and still inside
                    // expire_date count.
                    datalist = datalist.Where(s => s.used_person_id == 0 && s.expire_date > DateTime.Now).ToList();
                }
                else
                {
                    // Without a password, the record this person already consumed is returned
                    // while its longer usage window is open.
                    datalist = datalist.Where(s => s.used_person_id == person_id && s.expire_usage_date > DateTime.Now).ToList();
                }
                

                // When several rows remain, the first in the order returned is taken.
                var addressInfo = (from info in datalist
                                   select info).FirstOrDefault();
                return addressInfo;
            }
            catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "Data:AuthenticationManager:GetSystemStoreInfo", "");
                return null;
            }
        }

        /// <summary>
        /// Throws when code is null or shorter than seven characters, since nothing here catches
        /// the Substring failure.
        /// </summary>
        public SystemStoreInfo GetSystemStoreInfoByCode(string code)
        {
            PagingExtender x = new PagingExtender
            {
                totalPages = 1,
                totalRows = 1,
                pageIndex = 0,
                pageSize = 10,
                filter = new List<FilterNode>()
                {
                    new FilterNode
                    {
                        key= "unique_id", mark = "like", value = code.ToString().Substring(0, 7)
                    }
                },
                sort = new List<SortNode>(),
                quickFilter = new List<FilterNode>()
            };
            SystemStoreInfo data = null;
            using (var db = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
            {
                // With true the select returns a single record or null.
                data = db.Select<SystemStoreInfo>(x.GetExtender<SystemStoreInfo>(dbType.PostgreSQL), true);
            }
            return data;
        }

        public CompanyUsersMobileDevices GetUserByIMEI(string imei)
        {
            try
            {
                PagingExtender x = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode
                        {
                            // The IMEI is lower-cased before the equality filter, so stored IMEIs
                            // must be lower case to match.
                            key= "imei", mark = "equals", value = imei.ToLower()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                CompanyUsersMobileDevices data = null;
                using (var db = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    data = db.Select<CompanyUsersMobileDevices>(x.GetExtender<CompanyUsersMobileDevices>(dbType.PostgreSQL), true);
                }
                return data;
            }
            catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "Data:AuthenticationManager:GetUserByIMEI", "IMEI: " + imei);
                return null;
            }
        }

        /// <summary>
        /// Returns true once the code is consumed, or null when the device is unknown, the code is
        /// missing, already used or past expire_date.
        /// </summary>
        public dynamic HandleQuestionnaireQRScan(string IMEI, string qrCode)
        {
            var emp = GetUserByIMEI(IMEI);
            if (emp != null)
            {
                var info = GetSystemStoreInfoByCode(qrCode);
                // expire_date, not expire_usage_date, limits when a code can first be claimed.
                if (info != null && info.used_person_id == 0 && info.expire_date > DateTime.Now) {
                    info.used_date = DateTime.Now;
                    info.used_person_id = emp.person_id;
                    SaveSystemStoreInfo(info);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
            // The save result is not checked, so true is returned even if storing the used mark
            // failed.
            return true;
        }

        /// <summary>
        /// Requires an authenticated principal, since its user id keys the login lookup.
        /// </summary>
        public ManageLoginsViewModel GetUserAvailableLogins(IPrincipal user) {
            var userLogins = _userManager.GetLogins(user.Identity.GetUserId());
            // Keeps each external provider no existing login uses, e.g. Google and Facebook
            // configured with a Google login linked leaves only Facebook.
            var otherLogins = _authMng.GetExternalAuthenticationTypes().Where(auth => userLogins.All(ul => auth.AuthenticationType != ul.LoginProvider)).ToList();
            return new ManageLoginsViewModel
            {
                CurrentLogins = userLogins,
                OtherLogins = otherLogins
            };
        }
    }

    /// <summary>
    /// Bundles the two login lists built by GetUserAvailableLogins.
    /// </summary>
    public class ManageLoginsViewModel
    {
        public IList<UserLoginInfo> CurrentLogins { get; set; }

        public IList<AuthenticationDescription> OtherLogins { get; set; }
    }
}
