/*
 * Reads and writes campaigns, campaign tasks, the POIs linked to tasks, and the campaign flags on
 * questionnaires. Every method that touches the database opens its own Binarytree SQLExecute
 * connection from ConnectionHelpers and builds SQL or QueryExtender filters by joining ids into
 * text. CreateCampaign writes a whole campaign in order: campaign, assignments, tasks, then task
 * POIs, carrying each generated id forward to the rows that follow. A task is saved through
 * SaveCampaignTask, which runs ValidateCampaignTask, then RemoveQuestionnairesFromCampaign, then
 * an upsert. Many methods read CurrentProfile.LoginUser for company and person ids, so a user must
 * be logged in; many catch, log through ErrorHandler and return null, false or an empty result,
 * while others let exceptions reach the caller.
 */
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Campaign;
using SELMELIN.POCOs.Profile;
using SELMELIN.POCOs.Shift;
using static SELMELIN.POCOs.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;

namespace SELMELIN.Data.Management
{
    using Shift = SELMELIN.POCOs.Shift.Shift;

    /// <summary>
    /// Most members are static. The instance methods do their queries on fresh SQLExecute
    /// connections and use the injected context only to build a PersonManager.
    /// </summary>
    public class CampaignManager
    {
        /// <summary>
        /// Held only so ValidateCampaignTask can pass it to PersonManager; no query in this class
        /// runs on it.
        /// </summary>
        private ApplicationDbContext db { get; set; }

        public CampaignManager(ApplicationDbContext dbCtx)
        {
            this.db = dbCtx;
        }


        /// <summary>
        /// Finds questionnaires with status 10 that are flagged as used in a campaign but are no
        /// longer referenced by any non-deleted campaign task. It clears their flag and campaign_id
        /// and writes them all back in one upsert. Nothing is caught here, so inside
        /// SaveCampaignTask a failure stops the save before the task is written.
        /// </summary>
        public static void RemoveQuestionnairesFromCampaign()
        {
            using (var dbSql = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                var questionnaires = dbSql.Query<Questionnaire>("Select * from questionnaire where questionnaire.status = " + 10 + " and questionnaire.has_used_in_campaign = true and questionnaire_id not in (select questionnaire_id from campaign_task where is_deleted=false)");
                // Select runs its lambda only because ToList forces enumeration; the new list is
                // discarded and the questionnaire objects are changed in place.
                questionnaires.Select(c =>
                {
                    c.has_used_in_campaign = false;
                    return c;
                }).ToList();

                questionnaires.Select(c =>
                {
                    c.campaign_id = 0;
                    return c;
                }).ToList();

                // When no questionnaire matches, the upsert receives an empty list.
                questionnaires = dbSql.UpSert(questionnaires);
            }
        }

        /// <summary>
        /// Builds one list item per company POI linked to the task and packs the POI into generic
        /// fields: id holds the POI type, idPlus the POI id, code the latitude, description the
        /// longitude, descriptionPlus the text, and imagepath the type's image. Any exception is
        /// logged and the items built so far are returned.
        /// </summary>
        public static List<Generic_ListItemCustom> GetPoisOfATaskWithLangLong(int task_id)
        {
            List<CampaignTaskPoi> pois = null;
            List<Generic_ListItemCustom> generic = new List<Generic_ListItemCustom>();

            try
            {
                using (var dbSql = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The link rows are filtered on task_id alone; the false argument asks for a
                    // list rather than a single row.
                    pois = dbSql.Select<CampaignTaskPoi>(new QueryExtender { Where = " task_id = " + task_id },false);

                    // Joins the POI ids into the IN list: ids 4, 7 and 9 become "4,7,9". With no
                    // linked POIs the list is empty, and any exception from the next query goes to
                    // the catch, which returns the still-empty result.
                    string ids = string.Join(",", pois.Select(x => x.poi_id));

                    // Results come back in ascending POI id, not in the task's ordering column.
                    var raw_pois = dbSql.Query<POCOs.Poi>("select * from company_poi where id in(" + ids + ") order by id");
                    // Built only to get an extender that filters POI types to the logged-in user's
                    // company with an equals match.
                    PagingExtender page = new PagingExtender()
                    {
                        totalPages = 1,
                        totalRows = 1,
                        pageIndex = 0,
                        pageSize = 10,
                        filter = new List<FilterNode>()
                {
                    new FilterNode()
                    {
                        key = "company_id",
                        mark =  "equals",
                        value = CurrentProfile.LoginUser.company.ToString()
                    }
                },
                        sort = new List<SortNode>(),
                        quickFilter = new List<FilterNode>()
                    };
                    List<PoiType> poi_types = dbSql.Select<PoiType>(page.GetExtender<PoiType>(Binarytree.Data.Enums.dbType.POSTGRESQL),false);

                    foreach (var item in raw_pois)
                    {
                        Generic_ListItemCustom data = new Generic_ListItemCustom();
                        data.id = item.type;
                        data.idPlus = item.id;
                        data.code = item.latitude.ToString();
                        data.description = item.longitude.ToString();
                        data.descriptionPlus = item.description;

                        // A type of 0 or less, or one not among the company's types, sets no image path.
                        if (item.type > 0)
                        {
                            // Takes the first company type with a matching id; the
                            // null-conditional leaves imagepath null when no type matches.
                            data.imagepath = poi_types.Where(x => x.id == item.type).FirstOrDefault()?.image_path;
                        }

                        generic.Add(data);
                    }
                }
            }
            catch (Exception ex)
            {
                // The list is returned even after an error, so callers get items added before the
                // failure.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Management:Campaignmanager:CreateCampaign");
            }
            return generic;
        }

        /// <summary>
        /// Returns every campaign whose status equals the argument. The list starts as null and
        /// stays null if the select throws.
        /// </summary>
        public static List<Campaign> GetCampaigns(int status)
        {
            List<Campaign> campaigns = null;
            try
            {
                using (var dbSql = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    campaigns = dbSql.Select<Campaign>(new QueryExtender()
                    {
                        Where = " status = " + status
                    },false);
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Management:Campaignmanager:GetCampaigns");
            }

            return campaigns;
        }

        /// <summary>
        /// Sets the campaign's status to Closed with a direct update. Then, for each of its
        /// non-deleted tasks, it updates the task's questionnaire: end_date and last_update are set
        /// to now, last_time to the current time of day, and status to 30.
        /// </summary>
        public static void CloseCampaign(int campaign_id)
        {
            try
            {
                using (var dbSql = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    var cmp = dbSql.Select<Campaign>(new QueryExtender()
                    {
                        Where = " campaign_id = " + campaign_id
                    },true);

                    // The tasks are read before the status update, with deleted tasks left out, so
                    // only live tasks' questionnaires are changed.
                    var cmp_tasks = dbSql.Select<CampaignTask>(new QueryExtender()
                    {
                        Where = " campaign_id = " + campaign_id + " and is_deleted=false"
                    },false);

                    dbSql.NonQuery("update campaign set status = "  + (int)CampaignStatus.Closed + " where campaign_id = " + campaign_id);

                    foreach (var item in cmp_tasks)
                    {
                        // Timestamps use the round-trip "o" format and TimeSpan's default text. A
                        // questionnaire shared by two tasks is updated twice with the same values.
                        dbSql.NonQuery("update questionnaire set end_date ='"+DateTime.Now.ToString("o")+ "', last_update = '" + DateTime.Now.ToString("o") + "',last_time = '" + DateTime.Now.TimeOfDay.ToString() + "', status = " + 30 + " where questionnaire_id = " + item.questionnaire_id);
                    }
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Management:Campaignmanager:CloseCampaign");
            }
        }

        /// <summary>
        /// Loads the single campaign row, sets its status to Published and writes it back. If no
        /// row matches, setting the status on a null object throws, and the catch logs it.
        /// </summary>
        public static void PublishCampaign(int campaign_id, bool isFromDaemon)
        {
            try
            {
                using (var dbSql = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    var cmp = dbSql.Select<Campaign>(new QueryExtender()
                    {
                        Where = " campaign_id = " + campaign_id
                    },true);
                    cmp.status = (int)CampaignStatus.Published;
                    dbSql.Update<Campaign>(cmp);
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Management:Campaignmanager:PublishCampaign");
            }
        }

        /// <summary>
        /// A campaign id with no matching row gives a new empty Campaign, so null comes back only
        /// when the select throws.
        /// </summary>
        public static Campaign GetCampaignByCampaignId(int id)
        {
            Campaign campaign = null;
            try
            {
                using (var dbSql = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    campaign = dbSql.Select<Campaign>(new QueryExtender()
                    {
                        Where = " campaign_id = " + id
                    },true);

                    if (campaign == null)
                    {
                        campaign = new Campaign();
                    }

                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Management:Campaignmanager:GetCampaignByCampaignId");
            }

            return campaign;
        }



        /// <summary>
        /// Returns the part of text before the first stopAt, compared ordinally. With "-": "AB-12"
        /// gives "AB" and "ABC" gives "ABC". "-AB" gives "" because the match sits at position 0,
        /// and null or whitespace input also gives "".
        /// </summary>
        public static string GetUntilOrEmpty(string text, string stopAt = "-")
        {
            if (!String.IsNullOrWhiteSpace(text))
            {
                if (text.Contains(stopAt))
                {
                    int charLocation = text.IndexOf(stopAt, StringComparison.Ordinal);

                    // A match at 0 means text starts with the separator; the code falls through to
                    // the empty-string return.
                    if (charLocation > 0)
                    {
                        return text.Substring(0, charLocation);
                    }
                }
                else
                {
                    return text;
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// Returns the task's non-deleted POI links sorted by their ordering column. The sort runs
        /// after the connection is closed. On an exception the method returns tasks as last
        /// assigned, which is null if the select failed.
        /// </summary>
        public static List<CampaignTaskPoi> GetTaskPoisByTaskId(int task_id)
        {
            List<CampaignTaskPoi> tasks = null;
            try
            {
                using (var dbSql = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    tasks = dbSql.Select<CampaignTaskPoi>(new QueryExtender()
                    {
                        Where = " task_id = " + task_id + " and is_deleted=false"
                    },false);
                }

                tasks = tasks.OrderBy(x=>x.ordering).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Management:Campaignmanager:GetTaskPoisByTaskId");
            }

            return tasks;
        }

        /// <summary>
        /// Writes a new campaign with its children on one connection. The campaign is stamped and
        /// inserted first. Each assignment is inserted and its generated id is copied onto the
        /// tasks that pointed at it. Questionnaires are flagged and tasks inserted. Tasks with a
        /// POI group get one POI row per group member. The caller's task POIs are matched to the
        /// inserted tasks and inserted last. An exception is logged and swallowed, and this method
        /// does not undo rows already written.
        /// </summary>
        public static void CreateCampaign(Campaign campaign, List<CampaignTask> tasks, List<CampaignAssignment> assignments, List<CampaignTaskPoi> task_poi)
        {
            try
            {
                using (var dbSql = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    
                    // The company, creator, timestamps and Open status are forced here. Whatever
                    // the caller set is overwritten, and the object returned by Insert supplies
                    // the campaign_id used below.
                    campaign.company_id = CurrentProfile.LoginUser.company;
                    campaign.create_date = DateTime.Now;
                    campaign.last_update = DateTime.Now;
                    campaign.create_user = CurrentProfile.LoginUser.person_id;
                    campaign.last_user = CurrentProfile.LoginUser.person_id;
                    campaign.status = (int)CampaignStatus.Open;
                    campaign = dbSql.Insert(campaign);

                    // Each Select plus ToList is only a way to loop: the lambdas set one field on
                    // every element and the produced lists are discarded.
                    assignments.Select(c => { c.campaign_id = campaign.campaign_id; return c; }).ToList();
                    assignments.Select(c => { c.company_id = CurrentProfile.LoginUser.company; return c; }).ToList();

                    tasks.Select(c => { c.campaign_id = campaign.campaign_id; return c; }).ToList();
                    tasks.Select(c => { c.company_id = CurrentProfile.LoginUser.company; return c; }).ToList();
                    tasks.Select(c => { c.last_update = DateTime.Now; return c; }).ToList();
                    tasks.Select(c => { c.create_date = DateTime.Now; return c; }).ToList();


                    task_poi.Select(c => { c.company_id = CurrentProfile.LoginUser.company; return c; }).ToList();
                    task_poi.Select(c => { c.last_update = DateTime.Now; return c; }).ToList();
                    task_poi.Select(c => { c.create_date = DateTime.Now; return c; }).ToList();

                    foreach (var assignment in assignments)
                    {
                        // x holds the id the caller gave the assignment, which tasks use as a
                        // temporary link. For example, if a task has assignment_id -1 and the
                        // assignment stored from id -1 comes back as 57, that task is relinked to
                        // 57.
                        int x = assignment.assignment_id;
                        assignment.create_date = DateTime.Now;
                        assignment.last_update = DateTime.Now;
                        assignment.create_user = CurrentProfile.LoginUser.person_id;
                        assignment.last_user = CurrentProfile.LoginUser.person_id;
                        var x_assignment = dbSql.Insert(assignment);
                        // When Insert returns null, the tasks keep the caller's temporary id.
                        if (x_assignment != null)
                        {
                            foreach (var task in tasks)
                            {
                                if (task.assignment_id == x)
                                {
                                    task.assignment_id = x_assignment.assignment_id;
                                }
                            }
                        }
                    }

                    // Each task's questionnaire is made available on demand and tied to this
                    // campaign before the tasks exist, so the flag is set even if the task insert
                    // below fails.
                    foreach (var item in tasks)
                    {
                        dbSql.NonQuery("update questionnaire set available_on_demand = true, campaign_id = " + item.campaign_id +",has_used_in_campaign=true where questionnaire_id = " + item.questionnaire_id);
                    }

                    // Replacing the list with the insert result gives the later steps real task_id
                    // values.
                    tasks = dbSql.Insert(tasks);

                    foreach (var task in tasks)
                    {
                        // For a task with a POI group, each group member's load is total_load
                        // divided by the member count and converted to int: a total of 12 over 4
                        // POIs gives 3 each. An empty group never enters the loop, so there is no
                        // division by zero.
                        if (task.poi_group_id > 0)
                        {
                            var raw_pois = dbSql.Select<PoiGroupDetail>(new QueryExtender
                            {
                                Where = " company_group_poi_id = " + task.poi_group_id + " and company_id = " + CurrentProfile.LoginUser.company
                            },false);

                            foreach (var item in raw_pois)
                            {
                                var camp_task_poi = new CampaignTaskPoi()
                                {
                                    task_id = task.task_id,
                                    poi_id = item.poi_id
                                };
                                camp_task_poi.company_id = CurrentProfile.LoginUser.company;
                                camp_task_poi.load = Convert.ToInt32(task.total_load / raw_pois.Count);
                                camp_task_poi = dbSql.Insert(camp_task_poi);
                            }
                        }
                    }

                    foreach (var taskpoi in task_poi)
                    {
                        // Task POIs are matched to a task by questionnaire and person; the first
                        // match wins. Entries with no match keep their own task_id and are still
                        // inserted below.
                        if(tasks.Any(x=>x.questionnaire_id == taskpoi.questionnaire_id && x.person_id == taskpoi.person_id)) {
                            var task = tasks.Where(x => x.questionnaire_id == taskpoi.questionnaire_id && x.person_id == taskpoi.person_id).FirstOrDefault();
                            taskpoi.task_id = task.task_id;
                            // The check scans the supplied list, which already includes this entry
                            // now that its task_id is set. Any positive load therefore adds: a
                            // task total of 5 plus an entry load of 2 becomes 7. Rows created from
                            // POI groups above are not in this list and do not count.
                            if(task_poi.Where(x=>x.task_id == task.task_id && x.load > 0).FirstOrDefault()!= null)
                            {
                                // Add the load of this task POI, now tied to this task, to the
                                // task's total load, and write the new total straight to the row.
                                task.total_load = task.total_load + taskpoi.load;
                                dbSql.NonQuery("update campaign_task set total_load = " + task.total_load + " where task_id = " + task.task_id);
                            }
                        }
                    }

                    // Bulk insert, after every matched entry has its real task_id.
                    task_poi = dbSql.Insert(task_poi);
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Management:Campaignmanager:CreateCampaign");
            }
        }

        /// <summary>
        /// Throws on the first rule that fails, in this order: end date before start date, no
        /// questionnaire, no person, then task dates outside the campaign's dates. The shift checks
        /// follow only when oldObj is given, which means the task is being updated. The single-row
        /// campaign lookup supplies the bounds for the date check.
        /// </summary>
        public void ValidateCampaignTask(CampaignTask newObj, CampaignTask oldObj)
        {
            using (var db = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {

                var cpm = db.Select<Campaign>(new QueryExtender()
                {
                    Where = " campaign_id =" + newObj.campaign_id
                },true);

                if(newObj.end_date < newObj.start_date)
                {
                    throw new Exception("End date can not be bigger than start date");
                } else if(newObj.questionnaire_id == 0)
                {
                    throw new Exception("There can not be a task without questionnaire");
                } else if(newObj.person_id == 0)
                {
                    throw new Exception("There can not be a task without person");
                }
                else if (newObj.start_date < cpm.start_date || newObj.end_date > cpm.end_date)
                {
                    throw new Exception("Task dates must be inside campaign dates");
                }
                else if (oldObj != null)
                {
                    // When the shift changes, the new person must have a PersonShift row for the
                    // new shift. If none exists, the error message is built from a person loaded
                    // through PersonManager and the shift's description.
                    if (newObj.shift_id != oldObj.shift_id)
                    {
                        var any_shift = db.Select<PersonShift>(new QueryExtender()
                        {
                            Where = " shift_id =" + newObj.shift_id + " and person_id =" + newObj.person_id
                        },false);
                        if (any_shift == null || any_shift.Count == 0)
                        {
                            PersonManager _pm = new PersonManager(this.db);
                            Person person = new Person();
                            person = _pm.GetPersonByID(oldObj.person_id);

                            var shift = db.Select<Shift>(new QueryExtender()
                            {
                                Where = " shift_id =" + newObj.shift_id
                            },true);

                            throw new Exception(person.first_name + " " + person.last_name + " does not belong to shift " + shift.description);
                        }
                    }

                    // When the person changes and a shift is set, the same membership test runs
                    // for the new person; a shift_id of 0 or less skips it. If both values change,
                    // the first check already covers the new pair.
                    if (newObj.person_id != oldObj.person_id && newObj.shift_id > 0)
                    {
                        var any_shift = db.Select<PersonShift>(new QueryExtender()
                        {
                            Where = " shift_id =" + newObj.shift_id + " and person_id =" + newObj.person_id
                        }, false);
                        if (any_shift == null || any_shift.Count == 0)
                        {
                            PersonManager _pm = new PersonManager(this.db);
                            Person person = new Person();
                            person = _pm.GetPersonByID(newObj.person_id);

                            var shift = db.Select<Shift>(new QueryExtender()
                            {
                                Where = " shift_id =" + newObj.shift_id
                            },true);

                            throw new Exception(person.first_name + " " + person.last_name + " does not belong to shift " + shift.description);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stamps company and last user and reads the stored row for task_id. A new task (id 0)
        /// gets fresh create stamps. An existing one keeps the stored create user and date whatever
        /// the caller sent. The end date is pushed to the end of its day, then the task is
        /// validated, stale questionnaire flags are cleared and the task is upserted. No exception
        /// is caught, so validation errors reach the caller.
        /// </summary>
        public CampaignTask SaveCampaignTask(CampaignTask obj)
        {
            using (var db = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                obj.company_id = CurrentProfile.LoginUser.company;
                obj.last_user = CurrentProfile.LoginUser.person_id;

                // For a new task this normally finds no row, so temp is null, ValidateCampaignTask
                // skips the shift checks and no stored stamps are copied.
                var temp = db.Query<CampaignTask>("select * from campaign_task where task_id=" + obj.task_id).FirstOrDefault();
                if (obj.task_id == 0)
                {
                    obj.create_date = DateTime.Now;
                    obj.create_user = CurrentProfile.LoginUser.person_id;
                }
                else if(temp != null)
                {
                    obj.create_user = temp.create_user;
                    obj.create_date = temp.create_date;

                }

                TimeSpan finishTime = new TimeSpan(23, 59, 59);
                // Any end time on a day becomes 23:59:59 of that same day. Because this runs
                // before validation, the task's end is compared with the campaign's end_date at
                // that late time.
                obj.end_date = obj.end_date.Date + finishTime;


                ValidateCampaignTask(obj, temp);
                // This runs before the upsert, so it sees the task table as it was before this
                // save.
                RemoveQuestionnairesFromCampaign();
                obj = db.UpSert(obj);
            }
            return obj;
        }



        /// <summary>
        /// Soft-deletes a task: if a row with its task_id exists, is_deleted is set and last_update
        /// stamped. The existence check ignores is_deleted, so a task already deleted is found and
        /// stamped again. It returns false when no row matches or on any error.
        /// </summary>
        public bool DeleteCampaignTask(CampaignTask task)
        {
            try
            {
                PagingExtender paging = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                {
                    new FilterNode()
                    {
                        key = "task_id",
                        mark =  "equals",
                        value = task.task_id.ToString()
                    }
                },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (var db = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    if(db.Select<CampaignTask>(paging.GetExtender<CampaignTask>(dbType.POSTGRESQL),true) != null)
                    {
                        db.NonQuery("update campaign_task set is_deleted = true,last_update ='" + DateTime.Now.ToString("o") + "' where task_id = " + task.task_id);
                        return true;
                    }else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiManager:DeleteCampaignTask");
                return false;
            }
        }

        /// <summary>
        /// Saves a task POI link and stamps company, last user and create fields as
        /// SaveCampaignTask does. For a new link whose task, company and POI already have a row,
        /// nothing is written. The object comes back in either case, and null comes back on an
        /// exception.
        /// </summary>
        public CampaignTaskPoi SaveCampaignTaskPoi(CampaignTaskPoi obj)
        {
            try
            {
                using (var db = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    obj.company_id = CurrentProfile.LoginUser.company;
                    obj.last_user = CurrentProfile.LoginUser.person_id;

                    var check = true;
                    if(obj.task_poi_id == 0)
                    {

                        if (db.Select<CampaignTaskPoi>(new QueryExtender()
                        {
                            Where = " task_id = " + obj.task_id + " and company_id = " + CurrentProfile.LoginUser.company + " and poi_id = " + obj.poi_id
                        },true) != null)
                        {
                            check = false;
                        }
                    }

                    // An existing link keeps its stored creator and creation date.
                    if (obj.task_poi_id == 0)
                    {
                        obj.create_date = DateTime.Now;
                        obj.create_user = CurrentProfile.LoginUser.person_id;
                    }
                    else
                    {
                        var temp = db.Query<CampaignTaskPoi>("select * from campaign_task_poi where task_poi_id=" + obj.task_poi_id).FirstOrDefault();
                        if(temp != null)
                        {
                            obj.create_user = temp.create_user;
                            obj.create_date = temp.create_date;
                        }
                    }
                    // When the write is skipped as a duplicate, the returned object still has
                    // task_poi_id 0; that is the only sign that nothing was saved.
                    if(check){
                        obj = db.UpSert(obj);
                    }

                }

                return obj;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:{:SaveCampaignTaskPoi");
                return null;
            }
        }

        /// <summary>
        /// Looks up rows with the same campaign_id. The write goes ahead when there are none, or
        /// exactly one with the same id. It stamps the last time, update and user, and returns the
        /// upsert result. More than one matching row, or any error, gives null.
        /// </summary>
        public Campaign UpdateCampaign(Campaign cmp)
        {
            try
            {
                PagingExtender paging = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                {
                    new FilterNode()
                    {
                        key = "campaign_id",
                        mark =  "equals",
                        value = cmp.campaign_id.ToString()
                    }
                },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (var db = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    var cmps = db.Select<Campaign>(paging.GetExtender<Campaign>(dbType.POSTGRESQL),false);

                    if (cmps.Count == 0 || (cmps.Count == 1 && cmp.campaign_id == cmps[0].campaign_id))
                    {
                        cmp.last_time = System.DateTime.Now.TimeOfDay;
                        cmp.last_update = System.DateTime.Now;
                        cmp.last_user = CurrentProfile.LoginUser.person_id;
                        return db.UpSert(cmp);
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CampaignManager:UpdateCampaign");
                return null;
            }
        }

        /// <summary>
        /// Runs UpdateCampaign for each campaign, and each call opens its own connection. The
        /// returned list holds the caller's objects, not the upsert results, for the updates that
        /// returned non-null. UpdateCampaign catches its own errors, so null comes back here only
        /// for failures outside it, such as a null input list.
        /// </summary>
        public List<Campaign> UpdateCampaigns(List<Campaign> cmps)
        {
            try
            {
                List<Campaign> data = new List<Campaign>();

                using (var db = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    foreach (var item in cmps) {
                        if(UpdateCampaign(item) != null)
                        {
                            // The item already carries the stamps UpdateCampaign set, because it
                            // is the same object that was passed in.
                            data.Add(item);
                        }
                    }
                }
                return data;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CampaignManager:UpdateCampaigns");
                return null;
            }
        }

        /// <summary>
        /// Soft-deletes a campaign found by id, just as DeleteCampaignTask does for tasks; its
        /// tasks and their questionnaires are left unchanged.
        /// </summary>
        public bool DeleteCampaign(Campaign cmp)
        {
            try
            {
                PagingExtender paging = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode()
                        {
                            key = "campaign_id",
                            mark =  "equals",
                            value = cmp.campaign_id.ToString()
                        }
                    },
                        sort = new List<SortNode>(),
                        quickFilter = new List<FilterNode>()
                };

                using (var db = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    if(db.Select<Campaign>(paging.GetExtender<Campaign>(dbType.POSTGRESQL),true) != null)
                    {
                        db.NonQuery("update campaign set is_deleted = true,last_update ='" + DateTime.Now.ToString("o") + "' where campaign_id = " + cmp.campaign_id);
                        return true;
                    }else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CampaignManager:DeleteCampaign");
                return false;
            }
        }

        /// <summary>
        /// Removes the row outright, unlike the soft deletes above. It returns true whenever the
        /// statement runs, even if no row had that id.
        /// </summary>
        public bool DeleteCampaignTaskPoi(CampaignTaskPoi poi)
        {
            try
            {
                using (var db = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    db.NonQuery("delete from campaign_task_poi where task_poi_id = " + poi.task_poi_id);
                    return true;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiManager:DeleteCampaignTask");
                return false;
            }
        }

        /// <summary>
        /// Copies the source task's POI links onto every other task with the campaign id. For each
        /// target, links to POIs the source also has are deleted first. Then every source link
        /// whose POI the target no longer has is inserted with the source's load, ordering and
        /// company. For example, source {1,2} and target {2,3} leave the target with {1,2,3}, where
        /// 1 and 2 carry the source's values.
        /// </summary>
        public static void CopyPoisFromOneTaskToAllTasksOfCampaign(int task_id, int campaign_id)
        {
            List<CampaignTaskPoi> pois = new List<CampaignTaskPoi>();
            List<CampaignTask> tasks = new List<CampaignTask>();
            using (var dbSql = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                var cmp = dbSql.Select<CampaignTaskPoi>(new QueryExtender()
                {
                    Where = " task_id =" + task_id
                },false);
                var tasks_cmp = dbSql.Select<CampaignTask>(new QueryExtender()
                {
                    Where = " campaign_id =" + campaign_id
                },false);
                foreach (var item in tasks_cmp) {
                    if(item.task_id != task_id)
                    {
                        dbSql.NonQuery("delete from campaign_task_poi where task_id = " + item.task_id + " and poi_id in(select poi_id from campaign_task_poi where task_id = " + task_id + ")");
                        // Because the delete ran first, the "not in" test excludes only the
                        // target's remaining POIs, which are never source POIs, so every source
                        // link is copied.
                        dbSql.NonQuery("insert into campaign_task_poi (task_id,poi_id,load,ordering,company_id,is_deleted) select " + item.task_id + ",poi_id,load,ordering,company_id,false from campaign_task_poi where task_id = " + task_id + " and poi_id not in(select poi_id from campaign_task_poi where task_id = " + item.task_id + ")");
                    }
                }
            }
        }

        /// <summary>
        /// The incoming pois argument is replaced by the group's non-deleted members for the
        /// logged-in company. Every member without a link to the task gets a new link with load 1,
        /// and all new links go out in one upsert. The returned list holds all group members, not
        /// just the ones added.
        /// </summary>
        public static List<PoiGroupDetail> SavePoisInTaskByPoiGroup(List<PoiGroupDetail> pois,int poi_group_id,int task_id)
        {
            using (var dbSql = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                    pois = dbSql.Select<PoiGroupDetail>(new QueryExtender
                    {
                        Where = "  is_deleted = false and company_group_poi_id =" + poi_group_id + " and company_id = " + CurrentProfile.LoginUser.company
                    },false);

                    List<CampaignTaskPoi> camp_task_pois = new List<CampaignTaskPoi>();

                    foreach (var item in pois)
                    {
                        var cmp_poi = dbSql.Select<CampaignTaskPoi>(new QueryExtender()
                        {
                            Where = " poi_id = " + item.poi_id + " AND task_id = " + task_id
                        },true);

                        // A returned row with task_poi_id 0 counts as missing, just like null.
                        if (cmp_poi == null || cmp_poi.task_poi_id == 0)
                        {
                            camp_task_pois.Add(new CampaignTaskPoi()
                            {
                                poi_id = item.poi_id,
                                load = 1,
                                task_id = task_id,
                                company_id = CurrentProfile.LoginUser.company
                            });
                        }
                    }

                    camp_task_pois = dbSql.UpSert(camp_task_pois);

            }
            return pois;
        }

        /// <summary>
        /// Collects the distinct non-deleted POI groups the person is linked to and appends each
        /// group's non-deleted members to allPois. That list is the caller's own, so it is changed
        /// and then returned. Links with load 1 are created for POIs the task lacks. Existing rows
        /// are looked up before the batch is written, so a POI listed twice, for example through
        /// two groups, is added to the batch twice.
        /// </summary>
        public static List<PoiGroupDetail> SavePoisInTaskByPersonID(List<PoiGroupDetail> allPois,int person_id,int task_id)
        {

            List<PoiGroupDetail> raw_pois = null;
            using (var dbSql = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                var cmp_poi_group = dbSql.Query<PoiGroup>("select distinct company_group_poi_header.company_group_poi_id from company_group_poi_header join company_group_poi_user on company_group_poi_header.company_group_poi_id =company_group_poi_user.company_group_poi where user_id =" + person_id + " and company_group_poi_header.is_deleted = false and company_group_poi_user.is_deleted  = false");
                foreach (var item in cmp_poi_group)
                {

                    raw_pois = dbSql.Select<PoiGroupDetail>(new QueryExtender
                    {
                        Where =  " is_deleted = false and company_group_poi_id =" + item.company_group_poi_id + " and company_id = " + CurrentProfile.LoginUser.company
                    },false);
                    allPois.AddRange(raw_pois);
                }


                List<CampaignTaskPoi> camp_task_pois = new List<CampaignTaskPoi>();

                    foreach (var item in allPois)
                    {
                        var cmp_poi = dbSql.Select<CampaignTaskPoi>(new QueryExtender()
                        {
                            Where = " poi_id = " + item.poi_id + " AND task_id = " + task_id
                        },true);

                        if (cmp_poi == null || cmp_poi.task_poi_id == 0)
                        {
                            camp_task_pois.Add(new CampaignTaskPoi()
                            {
                                poi_id = item.poi_id,
                                load = 1,
                                task_id = task_id,
                                company_id = CurrentProfile.LoginUser.company
                            });
                        }
                    }

                    camp_task_pois = dbSql.UpSert(camp_task_pois);

            }
            return allPois;
        }

        /// <summary>
        /// Flags the task's questionnaire for the campaign and reconciles the task's total load
        /// with its POI links. No exception is caught here.
        /// </summary>
        public static void FixLoadInPois(CampaignTask task)
        {
            using (var dbSql = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                dbSql.NonQuery("update questionnaire set available_on_demand = true, campaign_id = " + task.campaign_id + ",has_used_in_campaign=true where questionnaire_id = " + task.questionnaire_id);
                List<CampaignTaskPoi> campaign_task_pois = dbSql.Select<CampaignTaskPoi>(new QueryExtender
                {
                    Where = " task_id = " + task.task_id
                },false);


                // If the task has links and its total is below their count, the total becomes the
                // sum of the loads. For example, a total of 2 with three links of load 1 each
                // becomes 3.
                if (campaign_task_pois != null && campaign_task_pois.Count > 0 && task.total_load < campaign_task_pois.Count())
                {
                    task.total_load = campaign_task_pois.Sum(x => x.load);
                    dbSql.UpSert(task);
                }
                else if (task.total_load == 0 && campaign_task_pois.Count == 0)
                {
                    task.total_load = 1;
                    dbSql.UpSert(task);
                }
                else
                {
                    // Otherwise the total is spread evenly: 9 over 3 links gives 3 each. ToList
                    // copies only references, so the loads are set on the objects in
                    // campaign_task_pois, which are then upserted. With no links the lambda never
                    // runs and an empty list is upserted.
                    campaign_task_pois.ToList().Select(c =>
                     {
                         c.load = Convert.ToInt32(task.total_load / campaign_task_pois.Count());
                         return c;
                     }).ToList();

                    dbSql.UpSert(campaign_task_pois);
                }
            }
        }

        #region Scheduling based Campaign


        /// <summary>
        /// Random key generator for scheduling based campaigns.
        /// </summary>
        /// <returns>int</returns>
        public static int GetMixedKey()
        {
            // Random.Next excludes its upper bound, so the key falls between 1000 and 9998 and
            // always has four digits.
            int min = 1000;
            int max = 9999;
            Random rdm = new Random();
            return rdm.Next(min, max);
        }
        #endregion
    }
}
