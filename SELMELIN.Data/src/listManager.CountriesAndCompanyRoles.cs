/*
 * Builds lookup lists of countries, company groups, industries and company roles by running LINQ
 * queries against the class's db context and projecting rows into Generic_ListItem, or
 * Generic_DropdownList for dropdowns. Each method is independent and reads only from db. On any
 * exception a method logs the message through ErrorHandler.ErrorLog with a method tag and some
 * context, then returns null rather than an empty list, so callers must check for null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs;
using System.Data.Entity;
using SELMELIN.Utilities;
using SELMELIN.Data.Entity;

namespace SELMELIN.Data
{
    public partial class listManager
    {
        /// <summary>
        /// Returns only countries with active == 1 that have a translation whose language matches
        /// the argument, ignoring case; the inner join drops countries without one and yields one
        /// item per matching translation row.
        /// </summary>
        public List<Generic_ListItem> Countries(string language)
        {
            try
            {
                var list = (from c in db.sys_country
                            join t in db.sys_country_translation on c.country_id equals t.country_id
                            where c.active == 1
                                    && language.ToLower() == t.language.ToLower()
                            select new Generic_ListItem()
                            {
                                code = c.country_code,
                                id = c.country_id,
                                description = t.country_name
                            }).ToList();
                return list;
            }
            catch (Exception ex)
            {
                // The requested language is passed as the log context so failures can be tied to
                // the caller's input.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:Countries", language);
                return null;
            }
        }

        public List<Generic_ListItem> CompanyGroups(int company_ID)
        {
            try
            {
                // Filters to active groups of the given company; no translation is involved, so
                // description is the group's own text.
                var list = (from c in db.company_groups
                            where c.active == true
                                && c.company_id == company_ID
                            select new Generic_ListItem()
                            {
                                code = c.code,
                                id = c.group_id,
                                description = c.description
                            }).ToList();
                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:CompanyGroups", "");
                return null;
            }
        }

        public List<Generic_ListItem> CompanyIndustry(string language)
        {    
            try
            {
                // The group join keeps an industry if any of its translations is in the requested
                // language or in "en"; industries with neither are left out entirely.
                var list = (from ct in db.sys_industry
                            join tr in db.sys_industry_translation on ct.industry_id equals tr.industry_id into gtr
                            where gtr.Select(t => t.language.ToLower()).Contains(language.ToLower())
                            || gtr.Select(t => t.language.ToLower()).Contains("en")
                            select new
                            {
                                id = ct.industry_id,
                                origcode = ct.industry_code,
                                origtitle = ct.industry_title,
                                trans = gtr
                            }).ToList();

                var result = new List<Generic_ListItem>();
                foreach(var item in list)
                {
                    Generic_ListItem newItem = new Generic_ListItem();
                    newItem.id = item.id;
                    newItem.code = item.origcode;
                    // Picks the name in the requested language first; for "DE" with translations
                    // en and de, the de name is used.
                    newItem.description = item.trans.Where(o => o.language.ToLower() == language.ToLower()).Select(o => o.industry_name).FirstOrDefault();
                    // Falls back to the English name when no requested-language name exists or its
                    // name is null, e.g. "DE" with only an en translation gives the English name.
                    if (newItem.description == null)
                        newItem.description = item.trans.Where(o => o.language.ToLower() == "en").Select(o => o.industry_name).FirstOrDefault();
                    result.Add(newItem);

                }
                return result;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:industry", language);
                return null;
            }
        }
        public List<Generic_ListItem> CompanyRoles(int companyID, LoginInfo loginUser)
        {
            try
            {
                // Returns every role of the company with no active filter, mapping role_id, code
                // and description straight across.
                var list = (from r in db.company_role
                            where r.company_id == companyID
                            select new Generic_ListItem()
                            {
                                id = r.role_id,
                                code = r.code,
                                description = r.description
                            }).ToList();
                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:CompanyRoles", "");
                return null;
            }
        }
        public List<Generic_DropdownList> GetCompanyRoles(int companyID, LoginInfo loginUser)
        {
            try
            {
                // Runs the same query as CompanyRoles, then reshapes each row for a dropdown,
                // where value is the role id and text its description; the code is not carried
                // over.
                var list = (from r in db.company_role
                            where r.company_id == companyID
                            select new Generic_ListItem()
                            {
                                id = r.role_id,
                                code = r.code,
                                description = r.description
                            }).ToList();
                List<Generic_DropdownList> roles = new List<Generic_DropdownList>();
                foreach(var item in list)
                {
                    Generic_DropdownList newItem = new Generic_DropdownList
                    {
                        value = item.id,
                        text = item.description
                    };
                    roles.Add(newItem);
                }
                return roles;
            }
            catch (Exception ex)
            {
                // Logs the company id as context so a failing lookup can be traced to its company.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetCompanyRoles", "companyID:" + companyID);
                return null;
            }
        }
    }
}
