/*
 * Reads company, store, person and role links from PostgreSQL and returns them mostly as plain id
 * lists, and also saves period templates. Most readers build a PagingExtender of "equals"
 * FilterNodes, pass it to GetExtender with a POCO type and dbType.PGSQL, and run sql.Select inside
 * a using block that disposes the SQLExecute. GetProfilePersonsByStore and the two tag readers
 * write their SQL text directly instead. Every public method catches any exception, logs it
 * through ErrorHandler.ErrorLog and returns null, so a null result means failure while an empty
 * list means no matches. Period templates go from AddUpdatePeriodTemplates to
 * AddUpdatePeriodTemplate, which sends template_id 0 to addPeriodTemplate and any other id to
 * updatePeriodTemplate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using Npgsql;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using Binarytree.Data.Extenders;
using Binarytree.Data;
using System.Dynamic;
using SELMELIN.POCOs.Company;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs.Profile;

namespace SELMELIN.Data
{
    public partial class CompanyManager
    {

        /// <summary>
        /// Returns full person rows plus the role_id from company_store_users for one company and
        /// store, and activeOnly narrows them to persons with an active permission. Unlike the
        /// other readers it returns PersonDTO objects rather than ids.
        /// </summary>
        public List<PersonDTO> GetProfilePersonsByStore(int company_id, int store_id, bool activeOnly = false)
        {
            try
            {
                PagingExtender f = new PagingExtender { totalPages = 1, totalRows = 1, pageIndex = 0, pageSize = 10 };
                f.filter = new List<FilterNode>()
                {
                    new FilterNode("","","","")
                    {
                        key = "company_id",
                        mark = "equals",
                        value = company_id.ToString()
                    },
                    new FilterNode("","","","")
                    {
                        key = "store_id",
                        mark = "equals",
                        value = store_id.ToString()
                    }
                };
                f.sort = new List<SortNode>();
                f.quickFilter = new List<FilterNode>();

                // The ##JOIN## marker is a placeholder that is filled in below. For company 4 and
                // store 9, the WHERE part reads "csu.company_id = 4 AND csu.store_id = 9".
                string sqlA = string.Format("SELECT p.*,csu.role_id FROM person p left join company_store_users csu on csu.user_id = p.person_id ##JOIN## WHERE csu.company_id = {0} AND csu.store_id = {1}", company_id.ToString(), store_id.ToString());
                List<PersonDTO> res = new List<PersonDTO>();
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // With activeOnly, the placeholder becomes an INNER JOIN on person_permissions
                    // with pp.active = true, so only persons that have such a row remain.
                    // Otherwise the marker is removed and no extra join is added.
                    sqlA = activeOnly ? sqlA.Replace("##JOIN##", " INNER JOIN person_permissions pp ON pp.person_id = csu.user_id AND pp.active = true ") : sqlA.Replace("##JOIN##", "");
                    // The Query result is returned from inside the using block, so the SQLExecute
                    // is disposed after the query has run.
                    return sql.Query<PersonDTO>(sqlA);
                }
            }
            catch (Exception err)
            {
                // Any failure, including a database error, is logged with the company id and
                // becomes a null return.
                ErrorHandler.ErrorLog(err.Message, "Data:CompanyManager:GetPersonsByStore", company_id.ToString());
                return null;
            }        
        }

        /// <summary>
        /// Get a list of Persons by store and by role
        /// </summary>
        /// <param name="company_id">Company Identifier</param>
        /// <param name="store_id">Store Identifier</param>
        /// <param name="role_id">Role Identifier</param>
        /// <returns>List of Person Ids</returns>
        public List<int> GetPersonsByStoreByRole(int company_id, int store_id, int role_id)
        {
            try
            {
                // Three equals filters on company_id, store_id and role_id are passed with the
                // CompanyStoreUsers type to GetExtender, which builds the QueryExtender that
                // sql.Select uses below.
                PagingExtender f = new PagingExtender { totalPages = 1, totalRows = 1, pageIndex = 0, pageSize = 10 };
                f.filter = new List<FilterNode>()
                {
                    new FilterNode("","","","")
                    {
                        key = "company_id",
                        mark = "equals",
                        value = company_id.ToString()
                    },
                    new FilterNode("","","","")
                    {
                        key = "store_id",
                        mark = "equals",
                        value = store_id.ToString()
                    },
                    new FilterNode("","","","")
                    {
                        key = "role_id",
                        mark = "equals",
                        value = role_id.ToString()
                    }
                };

                // sort and quickFilter get empty lists, so the extender receives no sort or
                // quick-filter nodes.
                f.sort = new List<SortNode>();
                f.quickFilter = new List<FilterNode>();

                // res is dynamic so it can hold whatever Select returns, and the return line casts
                // it back to a typed list.
                dynamic res = new ExpandoObject();
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    QueryExtender extender = f.GetExtender<POCOs.Company.CompanyStoreUsers>(Binarytree.Data.Enums.dbType.PGSQL);
                    res = sql.Select<POCOs.Company.CompanyStoreUsers>(extender, false);
                }
                // Only user_id is kept from each CompanyStoreUsers row, in the order returned, and
                // duplicates are not removed. If res is not a List<CompanyStoreUsers>, the as cast
                // yields null, Select throws, and the catch returns null.
                return (res as List<POCOs.Company.CompanyStoreUsers>).Select(r => r.user_id).ToList();
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:CompanyManager:GetPersonsByStoreRole", company_id.ToString());
                return null;
            }        
        }

        /// <summary>
        /// Finds persons that carry one attribute in one store of a company by querying
        /// PersonCompanyStoreAttribute, where tag_id is compared with the attribute_id column.
        /// </summary>
        public List<int> GetPersonsByStoreByTag(int company_id, int store_id, int tag_id)
        {
            try
            {
                List<PersonCompanyStoreAttribute> res = new List<PersonCompanyStoreAttribute>();
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    QueryExtender extender = new QueryExtender();
                    // The WHERE text is built by concatenation, so company 2, tag 5 and store 8
                    // give " company_id= 2 and attribute_id=5 and store_id=8".
                    extender.Where = " company_id= " + company_id + " and attribute_id=" + tag_id + " and store_id=" + store_id;               
                    res = sql.Select<PersonCompanyStoreAttribute>(extender, false);
                }
                // Each matching row maps to its person_id, so a person with several matching rows
                // appears once per row.
                return res.Select(r => r.person_id).ToList();
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:CompanyManager:GetPersonsByStoreByTag", company_id.ToString());
                return null;
            }        
        }

        /// <summary>
        /// Builds the same company, store and role filter on CompanyStoreUsers as
        /// GetPersonsByStoreByRole and returns user ids the same way.
        /// </summary>
        public List<int> GetPersonsByRoleInStore(int company_id, int store_id, int role_id)
        {
            try
            {
                PagingExtender f = new PagingExtender { totalPages = 1, totalRows = 1, pageIndex = 0, pageSize = 10 };
                f.filter = new List<FilterNode>()
                {
                    new FilterNode("","","","")
                    {
                        key = "company_id",
                        mark = "equals",
                        value = company_id.ToString()
                    },
                    new FilterNode("","","","")
                    {
                        key = "store_id",
                        mark = "equals",
                        value = store_id.ToString()
                    },
                    new FilterNode("","","","")
                    {
                        key = "role_id",
                        mark = "equals",
                        value = role_id.ToString()
                    }
                };

                f.sort = new List<SortNode>();
                f.quickFilter = new List<FilterNode>();

                dynamic res = new ExpandoObject();
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    QueryExtender extender = f.GetExtender<POCOs.Company.CompanyStoreUsers>(Binarytree.Data.Enums.dbType.PGSQL);
                    res = sql.Select<POCOs.Company.CompanyStoreUsers>(extender, false);
                }
                return (res as List<POCOs.Company.CompanyStoreUsers>).Select(r => r.user_id).ToList();
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:CompanyManager:GetPersonsByStore", company_id.ToString());
                return null;
            }        
        }


        /// <summary>
        /// This overload has no store filter, so it returns users who hold role_id in any store of
        /// the company. A user linked to the role in two stores is listed twice, because no
        /// Distinct is applied.
        /// </summary>
        public List<int> GetPersonsByRoleInStore(int company_id, int role_id)
        {
            try
            {
                PagingExtender f = new PagingExtender { totalPages = 1, totalRows = 1, pageIndex = 0, pageSize = 10 };
                f.filter = new List<FilterNode>()
                {
                    new FilterNode("","","","")
                    {
                        key = "company_id",
                        mark = "equals",
                        value = company_id.ToString()
                    },
                    new FilterNode("","","","")
                    {
                        key = "role_id",
                        mark = "equals",
                        value = role_id.ToString()
                    }
                };

                f.sort = new List<SortNode>();
                f.quickFilter = new List<FilterNode>();

                dynamic res = new ExpandoObject();
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    QueryExtender extender = f.GetExtender<POCOs.Company.CompanyStoreUsers>(Binarytree.Data.Enums.dbType.PGSQL);
                    res = sql.Select<POCOs.Company.CompanyStoreUsers>(extender, false);
                }
                return (res as List<POCOs.Company.CompanyStoreUsers>).Select(r => r.user_id).ToList();
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:CompanyManager:GetPersonsByRoleInStore", company_id.ToString());
                return null;
            }        
        }

        /// <summary>
        /// Reads PersonCompanyAttribute rather than the store-level table, with only company_id and
        /// attribute_id in the WHERE text, so no store narrows the result. Company 2 and tag 5 give
        /// " company_id = 2 and attribute_id =5".
        /// </summary>
        public List<int> GetPersonsByTagInStore(int company_id, int tag_id)
        {
            try
            {
                List<PersonCompanyAttribute> res = new List<PersonCompanyAttribute>();
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    QueryExtender extender = new QueryExtender();
                    extender.Where = " company_id = " + company_id + " and attribute_id =" + tag_id;                
                    res = sql.Select<PersonCompanyAttribute>(extender, false);
                }
                return res.Select(r => r.person_id).ToList();
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:CompanyManager:GetPersonsByTagInStore", company_id.ToString());
                return null;
            }        
        }

        /// <summary>
        /// Returns the store ids of CompanyStoreVM rows whose store_group_id matches group_id
        /// within the company.
        /// </summary>
        public List<int> GetStoresByGroup(int company_id, int group_id)
        {
            try
            {
                PagingExtender f = new PagingExtender { totalPages = 1, totalRows = 1, pageIndex = 0, pageSize = 10 };
                f.filter = new List<FilterNode>()
                {
                    new FilterNode("","","","")
                    {
                        key = "company_id",
                        mark = "equals",
                        value = company_id.ToString()
                    },
                    new FilterNode("","","","")
                    {
                        key = "store_group_id",
                        mark = "equals",
                        value = group_id.ToString()
                    }
                };

                f.sort = new List<SortNode>();
                f.quickFilter = new List<FilterNode>();

                dynamic res = new ExpandoObject();
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    QueryExtender extender = f.GetExtender<POCOs.CompanyStoreVM>(Binarytree.Data.Enums.dbType.PGSQL);
                    res = sql.Select<POCOs.CompanyStoreVM>(extender, false);
                }
                // Only store_id is kept, and repeated ids are not removed here, unlike in
                // GetStoresByCompany.
                return (res as List<POCOs.CompanyStoreVM>).Select(r => r.store_id).ToList();
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:CompanyManager:GetStoresByGroup", company_id.ToString());
                return null;
            }        
        }

        /// <summary>
        /// Returns the store ids of one store area, read from CompanyStoreAreaStoresWithCompany and
        /// filtered by company_id and store_area_id.
        /// </summary>
        public List<int> GetStoresByArea(int company_id, int area_id)
        {
            try
            {
                PagingExtender f = new PagingExtender { totalPages = 1, totalRows = 1, pageIndex = 0, pageSize = 10 };
                f.filter = new List<FilterNode>()
                {
                    new FilterNode("","","","")
                    {
                        key = "company_id",
                        mark = "equals",
                        value = company_id.ToString()
                    },
                    new FilterNode("","","","")
                    {
                        key = "store_area_id",
                        mark = "equals",
                        value = area_id.ToString()
                    }
                };

                f.sort = new List<SortNode>();
                f.quickFilter = new List<FilterNode>();
                // res is typed here rather than dynamic, so the Select result is used without a
                // cast.
                List<CompanyStoreAreaStoresWithCompany> res = new List<CompanyStoreAreaStoresWithCompany>();
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    QueryExtender extender = f.GetExtender<POCOs.Company.CompanyStoreAreaStoresWithCompany>(Binarytree.Data.Enums.dbType.PGSQL);
                    res = sql.Select<POCOs.Company.CompanyStoreAreaStoresWithCompany>(extender, false);
                }
                return res.Select(r => r.store_id).ToList();
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:CompanyManager:GetStoresByGroup", company_id.ToString());
                return null;
            }        
        }

        /// <summary>
        /// Takes no arguments and reads the DbStoreOperatingHours rows of every company.
        /// </summary>
        public List<DbStoreOperatingHours> GetCompanyStoresOperatingHours()
        {
            try
            {
                PagingExtender f = new PagingExtender { totalPages = 1, totalRows = 1, pageIndex = 0, pageSize = 10 };
                // The empty filter list gives GetExtender no conditions, so no company or store
                // limit is applied.
                f.filter = new List<FilterNode>();
                   
                f.sort = new List<SortNode>();
                f.quickFilter = new List<FilterNode>();
                List<DbStoreOperatingHours> res = new List<DbStoreOperatingHours>();
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    QueryExtender extender = f.GetExtender<POCOs.DbStoreOperatingHours>(Binarytree.Data.Enums.dbType.PGSQL);
                    res = sql.Select<POCOs.DbStoreOperatingHours>(extender, false);
                }
                // ToList copies the result into a new list before it is returned.
                return res.ToList();
            }
            catch (Exception err)
            {
                // The third log argument is err.ToString(), the full exception text, because this
                // method has no company id to log.
                ErrorHandler.ErrorLog(err.Message, "Data:CompanyManager:GetStoresByGroup", err.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the CompanyStore records that belong to group group_id and that personID can
        /// reach in company_id. It gets them by intersecting two id lists and then querying only
        /// the stores in the intersection.
        /// </summary>
        public List<CompanyStore> GetStoresByGroupID (int group_id, int company_id, int personID)
        {
            try
            {
                // PersonManager is built on this manager's db field. getWholeStores supplies the
                // person's stores in the company, and getGroupStoresByID supplies the group's
                // stores.
                PersonManager pm = new PersonManager(db);
                List<int> group_stores = getGroupStoresByID(group_id).Select(g => g.store_id).ToList();
                List<int> Pstores = pm.getWholeStores(personID, company_id).Select(g => g.store_id).ToList();
                // Intersect keeps the distinct ids of Pstores that also occur in group_stores, in
                // Pstores order. Group stores 3, 5, 7 and person stores 5, 7, 9, 5 give 5, 7.
                Pstores = Pstores.Intersect(group_stores).ToList();
                PagingExtender f = new PagingExtender { totalPages = 1, totalRows = 1, pageIndex = 0, pageSize = 10 };
                f.filter = new List<FilterNode>()
                {
                    new FilterNode("","","","")
                    {
                        key = "company_id",
                        mark = "equals",
                        value = company_id.ToString()
                    }
                  
                };
                // When the intersection is empty the person may see none of the group's stores,
                // so an empty list is returned.
                if (Pstores.Count == 0)
                {
                    return new List<CompanyStore>();
                }
                // The ids are joined with commas for an "in" filter, so 5 and 7 become "5,7". The
                // filter is added only after the empty check, so its value is never empty.
                f.filter.Add( new FilterNode("", "", "", "")
                {
                    key = "store_id",
                    mark = "in",
                    value = string.Join(",", Pstores)
                });
                f.sort = new List<SortNode>();
                f.quickFilter = new List<FilterNode>();
                dynamic res = new ExpandoObject();
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    QueryExtender extender = f.GetExtender<POCOs.Company.CompanyStore>(Binarytree.Data.Enums.dbType.PGSQL);
                    res = sql.Select<POCOs.Company.CompanyStore>(extender, false);
                }

                // If Select returned some other type, the as cast yields null, and that null is
                // returned without an exception.
                return res as List<CompanyStore>;
   
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:CompanyManager:GetStoresByGroup", company_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns each store id of the company once, read from CompanyStoreVM.
        /// </summary>
        public List<int> GetStoresByCompany(int company_id)
        {
            try 
            {
                PagingExtender f = new PagingExtender { totalPages = 1, totalRows = 1, pageIndex = 0, pageSize = 10 };
                f.filter = new List<FilterNode>()
                {
                    new FilterNode("","","","")
                    {
                        key = "company_id",
                        mark = "equals",
                        value = company_id.ToString()
                    }
                };

                f.sort = new List<SortNode>();
                f.quickFilter = new List<FilterNode>();

                dynamic res = new ExpandoObject();
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    QueryExtender extender = f.GetExtender<POCOs.CompanyStoreVM>(Binarytree.Data.Enums.dbType.PGSQL);
                    res = sql.Select<POCOs.CompanyStoreVM>(extender, false);
                }
                // Distinct collapses repeated store ids across CompanyStoreVM rows in first-seen
                // order, so rows for stores 4, 4 and 6 give 4, 6.
                return (res as List<POCOs.CompanyStoreVM>).Select(r => r.store_id).Distinct().ToList();
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:CompanyManager:GetStoresByCompany", company_id.ToString());
                return null;
            }          
        }

        /// <summary>
        /// Chooses insert or update by template_id: 0 means a new template and goes to
        /// addPeriodTemplate, and any other value goes to updatePeriodTemplate. The result is
        /// whatever the chosen helper returns, which is null when addPeriodTemplate fails.
        /// </summary>
        public PeriodTemplate AddUpdatePeriodTemplate(PeriodTemplate period_info, LoginInfo LoginUser)
        {  
            try
            {
                if (period_info.template_id == 0) 
                { 
                    period_info = addPeriodTemplate(period_info, LoginUser);
                }
                else { 
                    period_info = updatePeriodTemplate(period_info, LoginUser);
                }
                return period_info;
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:CompanyManager:AddUpdatePeriodTemplate", period_info.template_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Saves each template in input order through AddUpdatePeriodTemplate and returns the
        /// results in the same order. Because the single-item method logs and returns null itself,
        /// a failing template gives a null entry instead of stopping the loop.
        /// </summary>
        public List<PeriodTemplate> AddUpdatePeriodTemplates(List<PeriodTemplate> Info, LoginInfo LoginUser)
        {
            try
            {
                List<PeriodTemplate> res = new List<PeriodTemplate>();
                foreach (var r in Info)
                {
                    var temp = AddUpdatePeriodTemplate(r, LoginUser);
                    res.Add(temp);
                }
                return res;
            }
            catch (Exception err)
            {
                // The outer catch handles failures outside the per-item calls, such as a null Info
                // list, and logs the person id of LoginUser.
                ErrorHandler.ErrorLog(err.Message, "Data:CompanyManager:AddUpdatePeriodTemplates", LoginUser.person_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Inserts a new period template built from period_info and LoginUser, then returns the
        /// caller's period_info with only template_id filled in.
        /// </summary>
        public PeriodTemplate addPeriodTemplate(PeriodTemplate period_info, LoginInfo LoginUser)
        {
            try
            {
                // A fresh object is built so that only code, title, comment and active come from
                // the input, while company and audit fields come from LoginUser and the clock.
                PeriodTemplate newPeriodTemplate = new PeriodTemplate();

                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // company_id is taken from LoginUser.company and not from period_info, so the
                    // template is created in the logged-in user's company.
                    newPeriodTemplate.company_id = LoginUser.company;
                    newPeriodTemplate.code = period_info.code;
                    newPeriodTemplate.title = period_info.title;
                    newPeriodTemplate.comment = period_info.comment;
                    newPeriodTemplate.active = period_info.active;
                    newPeriodTemplate.create_user = LoginUser.person_id;
                    // Both the creation time and the last-update time are set from local server
                    // time through DateTime.Now.
                    newPeriodTemplate.create_datetime = DateTime.Now;
                    newPeriodTemplate.last_user = LoginUser.person_id;
                    newPeriodTemplate.last_updatetime = DateTime.Now;
                    sql.Insert(newPeriodTemplate);
                    // After sql.Insert, the new id is copied from newPeriodTemplate back into
                    // period_info, which is what the caller receives. The company_id and audit
                    // fields set above are not copied back.
                    period_info.template_id = newPeriodTemplate.template_id;
                }

                return period_info;
            }
            catch (Exception err)
            {
                // On failure, the login username is logged and null is returned, and
                // AddUpdatePeriodTemplate passes that null on as its own result.
                ErrorHandler.ErrorLog(err.Message, "Data:PeriodTemplate:addPeriodTemplat", LoginUser.username);
                return null;
            }

        }


    }
}
