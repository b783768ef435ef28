/*
 * Stores and reads per-user view state as key-value attributes, scoped by person, company and a
 * group code taken from the LoginInfo passed in. Reads return either all attributes of one group,
 * projected into ViewState objects, or the value of a single key. Writing is an upsert: an
 * existing row for the same person, company, group and key is updated in place, otherwise a new
 * row is added, and the change is saved at once. On any exception the methods log and return null
 * or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;

using System.Data.Entity;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace SELMELIN.Data
{
    public class ViewStateManager
    {
        private ApplicationDbContext db { get; set; }
        public ViewStateManager(ApplicationDbContext dbCtx)
        {
            db = dbCtx;
        }

        public List<ViewState> getAttrListByGroup(string groupcode, LoginInfo LoginUser)
        {
            try
            {
                var personID = LoginUser.person_id;
                // Filters on person, group and company together, so rows of the same group under
                // another company are not returned; an unknown group yields an empty list.
                var ViewStates = db.person_last_viewstate.Where(o => o.person_id == personID && o.groupcode == groupcode && o.company_id == LoginUser.company)
                    .Select(o => new ViewState
                        {
                            groupcode = o.groupcode,
                            attr_code = o.attr_code,
                            attr_value = o.attr_value
                        }).ToList();
                return ViewStates;
            }


            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ViewStateManager:getPersonAttrByForm", LoginUser.person_id + ", " + groupcode);
                return null;
            }
        }




        public string getAttrByKey(string key, string groupcode, LoginInfo LoginUser)
        {
            try
            {
                var personID = LoginUser.person_id;
                // Returns null both when no row matches and when the query fails.
                return db.person_last_viewstate.Where(o => o.person_id == personID && o.attr_code == key && o.groupcode == groupcode && o.company_id == LoginUser.company)
                    .Select(o => o.attr_value).FirstOrDefault();
            }


            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ViewStateManager:getAttrByKey", "");
                return null;
            }
        }


        public bool setAttr(person_last_viewstate Attribute, LoginInfo LoginUser)
        {
            try
            {


                string GroupCode = Attribute.groupcode;
                string AttrCode = Attribute.attr_code;

                // The match uses the same person, company, group and key fields as getAttrByKey,
                // so a value written here is what that method reads back.
                person_last_viewstate viewstate = db.person_last_viewstate.Where(o => o.person_id == LoginUser.person_id && o.company_id == LoginUser.company && o.groupcode == GroupCode && o.attr_code == AttrCode).FirstOrDefault();

                if (viewstate == null)
                {

                    person_last_viewstate vs = new person_last_viewstate();
                    vs.person_id = LoginUser.person_id;
                    vs.company_id = LoginUser.company;
                    vs.groupcode = Attribute.groupcode;
                    vs.attr_code = Attribute.attr_code;
                    vs.attr_value = Attribute.attr_value;
                    // Dates are kept as text: the short date and the short time in the current
                    // culture's format, joined by one space.
                    vs.create_date = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                    vs.last_update = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();

                    db.person_last_viewstate.Add(vs);

                }
                else
                {
                    // create_date is left unchanged, so it keeps the time of the first write.
                    viewstate.last_update = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                    viewstate.attr_value = Attribute.attr_value;
                }


                db.SaveChanges();
                return true;
            }


            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ViewStateManager:setPersonAttribute", "");
                return false;
            }
        }
    }
}
