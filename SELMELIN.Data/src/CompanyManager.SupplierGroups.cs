/*
 * Data-access methods on the shared db context for a company's business types, its supplier groups
 * and the links between those groups and supplier companies. Business-type listing joins active
 * types with their translations, drops types the company already has, and picks each code and
 * description in the requested language, falling back to "en". AddUpdateSupplierGroup stamps the
 * login's company on a group, then sends it to AddSupplierGroup when group_id is 0 and to
 * UpdateSupplierGroup otherwise; AddUpdateSupplierGroups repeats this for each group.
 * AddUpdateGroupSupplier inserts a company_supplier link through AddNewGroupSupplier only when
 * none exists. Methods with a try block log through ErrorHandler.ErrorLog and return null, false
 * or -1, while the rest let exceptions reach the caller.
 */
using SELMELIN.Data.EntityModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public partial class CompanyManager
    {

        public List<CompanyBusinessType> getCompanyNonSelectedBusinessTypes(int companyID, string lang)
        {
            try
            {

                // Loaded into memory once, so the query below can test membership against it.
                var selectedBusinessTypesIDs = db.company_business_type.Where(bt => bt.company_id == companyID).Select(bt => bt.business_type_id).ToList();


                // Deferred query, run when the foreach enumerates it; a type survives only if it
                // has a translation in lang or in "en", so a type translated only into, say, "fr"
                // is dropped for lang "de".
                var categories =

                db.sys_company_business_type.Where(cb => cb.active == true)
                .GroupJoin(
                db.sys_company_business_type_translation,
                cb => cb.business_type_id,
                tr => tr.business_type_id,
                (cb, gtr) => new
                {
                    cb = cb,
                    gtr = gtr
                })
                .Where(h => (h.gtr.Select(t => t.language.ToLower()).Contains(lang.ToLower()) || h.gtr.Select(t => t.language.ToLower()).Contains("en")) && !selectedBusinessTypesIDs.Contains(h.cb.business_type_id))
                .Select(h => new
                {
                    id = h.cb.business_type_id,
                    trans = h.gtr
                });




                var businessTypes = new List<CompanyBusinessType>();
                foreach (var businesstype in categories)
                {
                    var options = new CompanyBusinessType();
                    options.business_type_id = businesstype.id;


                    // As in the filter above, lang is compared in lower case, so a mixed-case lang
                    // matches its translation.
                    options.code = businesstype.trans.Where(o => o.language.ToLower() == lang.ToLower()).Select(o => o.code).FirstOrDefault();

                    // Falls back to the English code when the requested language has no row, e.g.
                    // lang "de" with only an "en" translation.
                    if (options.code == null)
                    {

                        options.code = businesstype.trans.Where(o => o.language.ToLower() == "en").Select(o => o.code).FirstOrDefault(); ;
                    }

                    options.description = businesstype.trans.Where(o => o.language.ToLower() == lang.ToLower()).Select(o => o.description).FirstOrDefault();



                    // Same fallback as for code, checked separately, so the code and description
                    // can come from different languages.
                    if (options.description == null)
                    {
                        options.description = businesstype.trans.Where(o => o.language.ToLower() == "en").Select(o => o.description).FirstOrDefault();
                    }

                    if (selectedBusinessTypesIDs.Contains(businesstype.id))
                    {

                        options.active = true;

                    }
                    else
                    {
                        options.active = false;
                    }

                    businessTypes.Add(options);
                }
                return businessTypes;



            }
            catch (Exception ex)
            {
                // Any failure, including in the query, ends in a null list rather than an empty
                // one.
                ErrorHandler.ErrorLog(ex.Message + "", "Data:listManager:getCompanyBusinessTypes", "");
                return null;
            }
        }

        public company_financial_info getCompanyFinancialInfoByID(int companyID)
        {
            return db.company_financial_info.Where(o => o.company_id == companyID).FirstOrDefault();
        }

        public company_supplier_group AddUpdateSupplierGroup(company_supplier_group Supgroup, LoginInfo LoginUser)
        {
            try
            {

                // The company always comes from the login, overwriting whatever the caller set on
                // the group.
                Supgroup.company_id = LoginUser.company;
                // A group_id of 0 marks a group that has not been saved yet.
                if (Supgroup.group_id == 0)
                {
                    Supgroup = AddSupplierGroup(Supgroup, LoginUser);
                }
                else
                {
                    Supgroup = UpdateSupplierGroup(Supgroup, LoginUser);
                }
                // Either branch can return null on failure, and that null is passed straight
                // through.
                return Supgroup;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message + "", "Data:CompanyManager:AddUpdateSupplierGroup", LoginUser.username);
                return null;
            }
        }

        /// <summary>
        /// Groups are saved one by one with no surrounding transaction, so groups saved before a
        /// failure stay saved, and a group that fails shows up as a null entry in the returned
        /// list.
        /// </summary>
        public List<company_supplier_group> AddUpdateSupplierGroups(List<company_supplier_group> Supgroup, LoginInfo LoginUser)
        {
            try
            {
                List<company_supplier_group> savedsups = new List<company_supplier_group>();
                foreach (var sup in Supgroup)
                {
                    var sf = AddUpdateSupplierGroup(sup, LoginUser);
                    savedsups.Add(sf);
                }
                return savedsups;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message + "", "Data:CompanyManager:AddUpdateSupplierGroups", LoginUser.username);
                return null;
            }
        }

        public company_supplier_group UpdateSupplierGroup(company_supplier_group Supgroup, LoginInfo LoginUser)
        {
            try
            {
                // The lookup is limited to the login's company; if nothing matches, the next line
                // throws, and the catch turns that into a null result.
                var SupgroupTobeUpdated = db.company_supplier_group.Where(o => o.group_id == Supgroup.group_id && o.company_id == LoginUser.company).FirstOrDefault();
                SupgroupTobeUpdated.code = Supgroup.code;
                SupgroupTobeUpdated.description = Supgroup.description;

                SupgroupTobeUpdated.active = Supgroup.active;
                SupgroupTobeUpdated.comments = Supgroup.comments;
                // The timestamp is stored as text built from the current culture's short date and
                // time formats.
                SupgroupTobeUpdated.last_update = System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToShortTimeString();
                SupgroupTobeUpdated.last_user = LoginUser.username;
                // SaveChanges writes every pending change tracked by the shared context, not only
                // this group.
                db.SaveChanges();
                return SupgroupTobeUpdated;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message + "", "Data:CompanyManager:updateSupplierGroup", LoginUser.username);
                return null;
            }
        }

        /// <summary>
        /// The caller's object is inserted and returned, so its key is the one the database assigns
        /// on save.
        /// </summary>
        public company_supplier_group AddSupplierGroup(company_supplier_group Supgroup, LoginInfo LoginUser)
        {
            try
            {
                Supgroup.last_update = System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToShortTimeString();
                Supgroup.last_user = LoginUser.username;
                Supgroup.create_date = System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToShortTimeString();
                Supgroup.create_user = LoginUser.username;

                db.company_supplier_group.Add(Supgroup);
                db.SaveChanges();
                return Supgroup;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message + "", "Data:CompanyManager:addSupplierGroup", LoginUser.username);
                // Removing the entity that failed to save keeps it from staying pending in the
                // shared context and being retried by a later SaveChanges.
                db.company_supplier_group.Remove(Supgroup);
                return null;
            }
        }

        public bool DeleteSupplierGroup(company_supplier_group Supgroup, LoginInfo LoginUser)
        {
            try
            {
                // The lookup is limited to the login's company, so a group belonging to another
                // company is never removed.
                var SupgroupTobeDeleted = db.company_supplier_group.Where(o => o.group_id == Supgroup.group_id && o.company_id == LoginUser.company).FirstOrDefault();

                if (SupgroupTobeDeleted != null)
                {
                    db.company_supplier_group.Remove(SupgroupTobeDeleted);
                    db.SaveChanges();
                }
                // A group that does not exist still counts as a successful delete.
                return true;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message + "", "Data:CompanyManager:DeleteSupplierGroup", LoginUser.username);
                return false;
            }
        }
        /// <summary>
        /// Unlike update and delete, this lookup is not limited to any company.
        /// </summary>
        public company_supplier_group getSupplierGroupByID(int ID)
        {
            try
            {
                return db.company_supplier_group.Where(o => o.group_id == ID).FirstOrDefault();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message + "", "Data:CompanyManager:getSupplierGroupByID", ID + "");
                return null;
            }
        }

        /// <summary>
        /// Returns false when the existence check throws or the insert fails.
        /// </summary>
        public bool AddUpdateGroupSupplier(int ID, company company, LoginInfo Loggeduser)
        {
            try
            {
                    // Counting existing links makes the call repeatable: if the link already
                    // exists nothing is written and the result is still true.
                    var supplierExists = db.company_supplier.Where(o => o.company_id == Loggeduser.company && o.group_id == ID && o.supplier_id == company.company_id).Count();
                    if (supplierExists == 0)
                    {
                        // add new supplier
                        if (AddNewGroupSupplier(company, ID, Loggeduser) == -1)
                        {
                            return false;
                        }
                    }
                return true;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message + "", "Data:CompanyManager:AddUpdateGroup", ID + "");
                return false;
            }
        }

        /// <summary>
        /// The owning company comes from the company_ID argument rather than from a login.
        /// </summary>
        public bool DeleteGroupSupplier(int ID, int company_ID, company company)
        {
            try
            {
                var groupSupTobeDeleted = db.company_supplier.Where(o => o.group_id == ID && o.supplier_id == company.company_id && o.company_id == company_ID).FirstOrDefault();

                // A link that is missing is not treated as an error.
                if (groupSupTobeDeleted != null)
                {
                    db.company_supplier.Remove(groupSupTobeDeleted);
                    db.SaveChanges();
                }
                return true;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message + "", "Data:CompanyManager:DeleteGroupSupplier", ID + "");
                return false;
            }
        }


        public int AddNewGroupSupplier(company company, int group_id, LoginInfo Loggeduser)
        {
            // Created before the try block so that the catch can remove it from the context.
            var sup = new company_supplier();
            try
            {
                
                sup.company_id = Loggeduser.company;
                sup.group_id = group_id;
                sup.supplier_id = company.company_id;
                db.company_supplier.Add(sup);
                db.SaveChanges();
                // On success this returns the group id that was passed in.
                return sup.group_id;


            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message + "", "Data:CompanyManager:addNewGroupSupplier", Loggeduser.username);
                // As in AddSupplierGroup, the failed insert is removed from the context so it is
                // not left pending.
                db.company_supplier.Remove(sup);
                return -1;
            }
        }

        public List<company> getGroupSupplierByID(int ID)
        {
            try
            {
                // Each link's supplier_id is matched to a company row, and only the companies are
                // returned; links are filtered by group only, not by owning company.
                return db.company_supplier.Where(o => o.group_id==ID).Join(db.company, o => o.supplier_id, p => p.company_id, (o, p) => p).ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message + "", "Data:CompanyManager:getGroupSupplierByID", ID + "");
                return null;
            }
        }


        public string getusernameByemail(string email)
        {
            // A null email is compared as null rather than lowered, which avoids a
            // NullReferenceException here.
            var loweredEmail = email == null ? null : email.ToLower();
            return db.person.Where(o => o.email.ToLower() == loweredEmail).Select(o => o.username).FirstOrDefault();
        }

        public int getCompanyIDByUID(string UID)
        {

            // When no company has this uid, FirstOrDefault on an int projection gives 0.
            return db.company.Where(o => o.uid == UID).Select(o => o.company_id).FirstOrDefault();
        }

        public List<company> getAllCompanies(int companyID)
        {
            // Returns every company except the given one.
            return db.company.Where(o => o.company_id != companyID).ToList();
        }

        public List<int> GetAllCompanyIDs()
        {
            return db.company.Select(o=>o.company_id).ToList();
        }
        public List<person> getAllCompanyUsers(int companyID)
        {

            // Goes from the company through company_people to person and returns one person row
            // for each matching link.
            return db.company.Where(o => companyID == o.company_id).Join(db.company_people, o => o.company_id, x => x.company_id, (o, x) => new
            {
                o,
                x
            }).Join(db.person, h => h.x.person_id, y => y.person_id, ( h, y) => y).ToList().ToList();
        }
    }
}
