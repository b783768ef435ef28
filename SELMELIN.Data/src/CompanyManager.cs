/*
 * Reads companies and certification data through the ApplicationDbContext passed to the
 * constructor, which every query then uses. Lookups by user go through the company_people link
 * table and sort by creation date and then time, so the earliest linked company comes first. The
 * certification method joins active system certifications with their translations. It picks each
 * title and description in the requested language, falling back to English and then to the
 * untranslated text. It flags a certification active when the company has a matching
 * company_certification row.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using SELMELIN.Data.EntityModels;
using System.Security;
using SELMELIN.Data.Entity;



namespace SELMELIN.Data
{
    public partial class CompanyManager
    {
        /// <summary>
        /// Set once by the constructor and shared by all queries; the constructor does not check it
        /// for null.
        /// </summary>
        private ApplicationDbContext db { get; set; }
        public CompanyManager(ApplicationDbContext dbCtx)
        {
            this.db = dbCtx;
        }
        //Begin company *****

        /// <summary>
        /// Obtains a company by its ID
        /// </summary>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public company getCompanyByID(int companyID)
        {
            // FirstOrDefault gives null when no company has this ID.
            return db.company.Where(o => o.company_id == companyID).FirstOrDefault();
        }
        
        /// <summary>
        /// IMPORTANT: Use this method carefully as it will only return the first company a user is associated with
        /// It can however be useful in cases where a user is only registered with one company and you just need a quick way to get the company name
        /// </summary>
        /// <param name="UserID"></param>
        /// <returns></returns>
        public company getCompanyByUserID(int UserID)
        {
            // The sort makes "first" mean the earliest created company, with create_time breaking
            // ties within the same create_date.
            var query = from o in db.company
                        join p in db.company_people
                        on o.company_id equals p.company_id
                        where p.person_id == UserID
                        orderby o.create_date, o.create_time
                        select o;

            // Null when the user has no company_people row.
            var result = query.FirstOrDefault();
            if (result != null)
                return result;
            else
                return null;
        }

        public List<company> getCompaniesForUserID(int UserID)
        {
            // Same join and order as getCompanyByUserID, but all matches are kept; a user with no
            // links gets an empty list.
            var query = from o in db.company
                        join p in db.company_people
                        on o.company_id equals p.company_id
                        where p.person_id == UserID
                        orderby o.create_date, o.create_time
                        select o;

            return query.ToList();
        }

        
        public List<company_custom_certification> getCompanyPredefCertifications(int companyID, string lang)
        {
            try
            {

                // The group join collects all translations per certification. The where keeps only
                // active ones that have a translation in lang or in "en", compared
                // case-insensitively, so certifications lacking both are left out entirely.
                var query =
                            from ct in db.sys_company_certification
                            join tr in db.sys_company_certification_translation
                            on ct.certification_id equals tr.certification_id
                            into gtr
                            where ct.active == true
                            where gtr.Select(t => t.language.ToLower()).Contains(lang.ToLower())
                            || gtr.Select(t => t.language.ToLower()).Contains("en")
                            select new
                            {
                                id = ct.certification_id,
                                origtitle = ct.title,
                                origdescr = ct.description,
                                trans = gtr
                            };
                var returnValue = new List<company_custom_certification>();
                // Loaded once before the loop so the per-certification membership check runs in
                // memory.
                var companyCert = db.company_certification.Where(cc => cc.company_id == companyID).ToList();
                // A null lang throws here, which lands in the catch and returns null.
                var lowerLang = lang.ToLower();
                foreach (var result in query)
                {
                    var cert = new company_custom_certification();
                    cert.custom_certification_id = result.id;

                    // With lang "DE", lowerLang is "de". If the "de" row is missing or has a null
                    // title, the "en" title is used, and failing that the base title.
                    cert.title = result.trans.Where(o => o.language.ToLower() == lowerLang).Select(o => o.title).FirstOrDefault();

                    if (cert.title == null)
                    {
                        cert.title = result.trans.Where(o => o.language.ToLower() == "en").Select(o => o.title).FirstOrDefault();
                    }
                    if (cert.title == null)
                    {
                        cert.title = result.origtitle;
                    }

                    cert.description = result.trans.Where(o => o.language.ToLower() == lowerLang).Select(o => o.description).FirstOrDefault();

                    if (cert.description == null)
                    {
                        cert.description = result.trans.Where(o => o.language.ToLower() == "en").Select(o => o.description).FirstOrDefault();
                    }
                    if (cert.description == null)
                    {
                        cert.description = result.origdescr;
                    }

                    // Active means the company already has this certification recorded.
                    if ((companyCert.Select(p => p.certification_id).Contains(result.id)))
                    {
                        cert.active = true;
                    }
                    else
                    {
                        cert.active = false;
                    }

                        returnValue.Add(cert);
                }

                return returnValue;
            }
            catch (Exception ex)
            {
                // Only the message is logged; callers see null on failure, unlike the empty list
                // returned when nothing matches.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:getCompanyPredefCertifications", "");
                return null;
            }
        }
    }
}
