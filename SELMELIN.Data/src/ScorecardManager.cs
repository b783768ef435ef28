/*
 * Loads and saves scorecards: a header row, KPI details with their constraint and scales, KPI
 * categories with their messages, and periods. Each method opens its own SQLExecute connection
 * from ConnectionHelpers. Read methods build a PagingExtender filter for Postgres, select the
 * rows, then attach each KPI's child records. SaveScorecard validates the model, applies the
 * status change, and upserts the header, then categories, then KPIs, then periods. It then removes
 * the ids listed for deletion and regroups the details by category. Exceptions are logged through
 * ErrorHandler and turned into a null or 0 result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.Entity;
using System.Dynamic;
using SELMELIN.POCOs;

namespace SELMELIN.Data
{
    public partial class ScorecardManager
    {
        private ApplicationDbContext db { get; set; }
        public ScorecardManager(ApplicationDbContext dbCtx) { db = dbCtx; }

        #region Get
        /// <summary>
        /// Builds the full editing model for one scorecard from the header, KPI, category and
        /// period readers. The three IdsToDelete lists start empty so the caller can fill them with
        /// ids to remove on the next SaveScorecard. The -1 and "" arguments go to
        /// GetScorecardKPICategories as given.
        /// </summary>
        public ScorecardInfo GetScorecardInfo(int scorecard_id, string language)
        {
            return new ScorecardInfo
            {
                Header = GetScorecardHeader(scorecard_id, language),
                Details = GetScorecardKPIs(scorecard_id),
                DetailIdsToDelete = new List<int>(),
                Categories = GetScorecardKPICategories(scorecard_id, -1, ""),
                CategoryIdsToDelete = new List<int>(),
                Periods = GetScorecardPeriods(scorecard_id),
                PeriodIdsToDelete = new List<int>(),
            };
        }
        /// <summary>
        /// Reads one header joined to its status name. status_descr takes the translation for the
        /// requested language when that row exists and is not blank, and otherwise takes the 'en'
        /// row. The join to the 'en' translation is an inner join, so a status with no English row
        /// yields no header. Any exception is logged and null is returned, including the one raised
        /// when no row comes back and the result is dereferenced.
        /// </summary>
        public Scorecard GetScorecardHeader(int scorecard_id, string language)
        {
            try
            {
                object op = new ExpandoObject();
                // A null language becomes an empty string, and single quotes in it are doubled
                // before it is placed inside the quoted literal. The scorecard id is an int, so
                // only digits are formatted in.
                string sql = string.Format(@"SELECT q.scorecard_id, q.company_id, q.title, q.comments, q.totalscore, q.target_type,
                                                          q.create_user, q.create_date, q.last_user, q.last_update, q.show_ranking,
                                                          q.status, q.target, q.target_stores, q.release_date, q.stopped_date,
                                                          case when COALESCE(trim(translation_lang.status_name), '') = ''
                                                          then translation_eng.status_name else translation_lang.status_name end as status_descr
                                                   FROM score_scorecard as q
                                                   inner join sys_scorecard_status as status on status.status_id = q.status
                                                   left join sys_scorecard_status_translation as translation_lang
                                                   on status.status_id = translation_lang.status_id and translation_lang.language = '{0}'
                                                   inner join sys_scorecard_status_translation as translation_eng
                                                   on status.status_id = translation_eng.status_id and translation_eng.language = 'en'
                                                   where q.scorecard_id = {1}", (language ?? "").Replace("'", "''"), scorecard_id);
                // The connection lives only for the query; the rows are mapped after it is
                // disposed.
                using (var execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    op = execute.Query<Scorecard>(sql);
                }
                Scorecard list = ((List<Scorecard>)op).FirstOrDefault();
                // Comma lists become string lists, for example target "4,9" gives ["4","9"]; an
                // empty string gives one empty entry.
                list.targetList = list.target.Split(',').ToList();
                list.target_storesList = list.target_stores.Split(',').ToList();
                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:GetScorecardHeader", scorecard_id.ToString());

                return null;
            }
        }
        /// <summary>
        /// Matches on both scorecard_id and company_id, so an id from another company yields null.
        /// Unlike GetScorecardHeader, it does not fill the split target lists or the status text.
        /// </summary>
        public Scorecard GetScorecardByID(int scorecard_id, int company_id)
        {
            try
            {
                PagingExtender paging = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode(){key="scorecard_id", mark="equals", value=scorecard_id.ToString()},
                        new FilterNode(){key="company_id", mark="equals", value=company_id.ToString()},
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>(),
                };

                object op = new ExpandoObject();
                using (var execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // single: false returns a list, which the next line casts and takes the first
                    // element of.
                    op = execute.Select<Scorecard>(paging.GetExtender<Scorecard>(dbType.POSTGRES), single: false);
                }
                return ((List<Scorecard>)op).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:GetScorecardByID", scorecard_id.ToString());

                return null;
            }
        }
        /// <summary>
        /// Deletes the header row first, then every KPI through DeleteScorecardKPI, then each
        /// category with its messages, then the periods. It returns 1 when all steps finish and 0
        /// after logging any exception. SaveScorecard calls it to remove a new scorecard whose
        /// batch save failed part way.
        /// </summary>
        public int DeleteScorecard(Scorecard obj)
        {
            try
            {
                using (var execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The id is copied before the header delete so that the child lookups below
                    // can still use it.
                    int scorecardId = obj.scorecard_id;
                    execute.Delete<Scorecard>(obj);
                    // Each Get call opens its own connection, separate from the one used for the
                    // deletes.
                    List<ScorecardKPI> kpisPatToDelete = GetScorecardKPIs(scorecardId);
                    foreach (ScorecardKPI item in kpisPatToDelete)
                    {
                        DeleteScorecardKPI(item);
                    }
                    List<ScorecardKPICategory> catList = GetScorecardKPICategories(scorecardId, -1, "");
                    foreach (var category in catList)
                    {
                        // The category id is kept so its messages can be looked up after the
                        // category row itself is deleted.
                        int category_id = category.category_id;
                        execute.Delete<ScorecardKPICategory>(category);
                        List<ScorecardKPICategoryMessage> scalePatList = GetScorecardKPICategoryMessages(category_id);
                        // A null message list is skipped; GetScorecardKPICategoryMessages is
                        // checked here while the other child lists are not.
                        if (scalePatList!=null)
                        {
                            foreach (var msg in scalePatList)
                            {
                                execute.Delete<ScorecardKPICategoryMessage>(msg);
                            }
                        }
                    }
                    List<ScorecardPeriod> getPeriods = GetScorecardPeriods(scorecardId);
                    foreach (var period in getPeriods)
                    {
                        execute.Delete<ScorecardPeriod>(period);
                    }
                }
                return 1;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:DeleteScorecard", "");

                return 0;
            }
        }

        /// <summary>
        /// Categories created on the client carry negative temporary ids, and their KPIs point at
        /// those ids. Once such a category is inserted, every KPI that points at the temporary id
        /// is moved to the database id. For example, clientID -3 and dbID 42 turn each KPI with
        /// category_id -3 into 42. A clientID of zero or above changes nothing.
        /// </summary>
        public void setCategoryIdsToKPIs(int clientID, int dbID, List<ScorecardKPI> destKPIs) {
            if (clientID < 0) {
                foreach (var q in destKPIs.Where(q => q.category_id == clientID)) {
                    q.category_id = dbID;
                }
            }
        }
        /// <summary>
        /// Returns the same ScorecardInfo with its validation results when validation fails, and
        /// null when any save step fails. On success it returns the model with ids filled in and
        /// details regrouped by category. target_status selects a status change, and language is
        /// used only by validation.
        /// </summary>
        public ScorecardInfo SaveScorecard(ScorecardInfo scorecardInfo, int target_status, int company_id, int person_id, string language, string page_code)
        {
            try
            {
                // A failed Save validation returns the model unchanged, so the caller can read the
                // messages it carries.
                var validate = ValidationHelpers.Validate(scorecardInfo, language, company_id, ValidationType.Save);
                if (!validate)
                {
                    return scorecardInfo;
                }
                foreach (ScorecardKPI kpi in scorecardInfo.Details)
                {
                    // Each KPI's scales are re-sorted by limitfrom, because validateScaleRange
                    // compares each entry only with its next neighbour. It gets a copy because it
                    // removes entries as it goes. The first KPI with overlapping scales stops the
                    // save, with a message on both the KPI and the header.
                    kpi.Scales = kpi.Scales.OrderBy(x => x.limitfrom).ToList();
                    var scaleList = new List<ScorecardKPIScale>();
                    scaleList.AddRange(kpi.Scales);

                    var validScale = validateScaleRange(scaleList, kpi);
                    if (!validScale)
                    {
                        scorecardInfo.Header.ValidationResults.Add(new CustomValidationResult
                        {
                            Field = "Scorecard_KPI_Scales",
                            ErrorMessage = "Overlapping KPI Scales"
                        });

                        scorecardInfo.IsValid = false;
                        return scorecardInfo;
                    }
                }
                using (var execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // tempScoID holds the id before any copy reset. A value of 0 marks a new
                    // scorecard, which enables the rollback after a failed batch and disables the
                    // deletion lists.
                    int tempScoID = scorecardInfo.Header.scorecard_id;
                    // Status 20 stamps release_date and status 30 stamps stopped_date. Any other
                    // target value leaves the status as it is, except the copy case below.
                    if(target_status == 20) {
                        scorecardInfo.Header.status = target_status;
                        scorecardInfo.Header.release_date = DateTime.Now;
                    } else if(target_status == 30) {
                        scorecardInfo.Header.status = target_status;
                        scorecardInfo.Header.stopped_date = DateTime.Now;
                    } else if(target_status == 1 && scorecardInfo.Header.status != 1) {
                        scorecardInfo.Header.status = 1;
                        scorecardInfo.Header.scorecard_id = 0;

                        foreach(var kpi in scorecardInfo.Details) {
                            kpi.kpi_id = 0;
                            kpi.Scales.ForEach(s => s.scale_id = 0);
                            if(kpi.category_id > 0) {
                                kpi.category_id = -1 * kpi.category_id;
                            }
                        }
                        foreach(var cat in scorecardInfo.Categories) {
                            if(cat.category_id > 0) {
                                cat.category_id = -1 * cat.category_id;
                            }
                            cat.Messages?.ForEach(m => m.message_id = 0);
                        }
                        scorecardInfo.Periods.ForEach(p => p.period_id = 0);

                    }
                    // The header's company comes from the logged-in user's profile, not from the
                    // company_id parameter, which is still passed to UpSert.
                    scorecardInfo.Header.company_id = CurrentProfile.LoginUser.company;
                    // UpSert returns the saved header carrying its database id, which every child
                    // row below is stamped with.
                    Scorecard hdr = SelmelinBaseEntity.UpSert<Scorecard>(execute, person_id, company_id, scorecardInfo.Header, null);
                    if (hdr == null)
                        return null;

                    // Set to false when a category, KPI or period in the batch fails to save. This
                    // stops that loop and triggers the rollback checks for new scorecards.
                    var remaining_saved = true;
                    foreach (ScorecardKPICategory kpiCat in scorecardInfo.Categories) {
                        kpiCat.scorecard_id = hdr.scorecard_id;
                        ScorecardKPICategory savedCategory;
                        // A zero or negative id marks a category that is not yet in the database.
                        // The id is reset to 0 for the insert, and the temporary id is kept so the
                        // KPIs can be remapped to the new id.
                        if (kpiCat.category_id <= 0) { //Category is new and has to be saved
                            int oldCategoryID = kpiCat.category_id;
                            kpiCat.category_id = 0;
                            ScorecardKPICategory result = SelmelinBaseEntity.UpSert<ScorecardKPICategory>(execute, person_id, company_id, kpiCat, null);
                            if (result == null) {
                                remaining_saved = false;
                                break;
                            } else {
                                int newCategoryID = result.category_id;
                                // Must run before the KPIs are saved below, or they would be
                                // stored with the temporary negative category id.
                                setCategoryIdsToKPIs(oldCategoryID, newCategoryID, scorecardInfo.Details);  
                                savedCategory = result;
                            }
                        }
                        else {
                            // An existing category that fails to save returns null at once,
                            // without the rollback used for new categories.
                            ScorecardKPICategory temp = SelmelinBaseEntity.UpSert<ScorecardKPICategory>(execute, person_id, company_id, kpiCat, null);
                            if (temp == null)
                                return null;
                            savedCategory = temp;
                        }

                        //save the category's messages
                        if (kpiCat.Messages != null)
                        {
                            foreach (ScorecardKPICategoryMessage scale in kpiCat.Messages)
                            {
                                // Messages take the id and company from the saved category, so
                                // messages of a newly inserted category get the fresh id.
                                scale.category_id = savedCategory.category_id;
                                scale.company_id = savedCategory.company_id;
                                if (SaveScorecardKPICategoryMessage(scale, company_id, person_id) == null)
                                    return null;
                            }
                        }

                        //Clear the category's deleted messages
                        if (kpiCat.DetailIdsToDelete != null)
                        {
                            foreach (int scaleId in kpiCat.DetailIdsToDelete)
                            {
                                ScorecardKPICategoryMessage msgToDelete = GetScorecardKPICategoryMessage(scaleId);
                                // A message is deleted only if it exists and belongs to the same
                                // company as the saved category.
                                if (msgToDelete != null && msgToDelete.company_id == savedCategory.company_id)
                                    execute.Delete<ScorecardKPICategoryMessage>(msgToDelete);
                            }
                        }
                    }

                    // Added check in case of a corrupt batch save
                    if(tempScoID == 0 & remaining_saved == false) {
                        // For a new scorecard, a failed category insert removes the header and
                        // everything saved so far, then returns null. For an existing scorecard,
                        // saving carries on.
                        DeleteScorecard(hdr);
                        return null;
                    }

                    // save kpis
                    foreach (ScorecardKPI det in scorecardInfo.Details)
                    {
                        // Each KPI is saved through SaveScorecardKPI on its own connection, which
                        // also writes the KPI's constraint and scales.
                        det.scorecard_id = hdr.scorecard_id;
                        if (SaveScorecardKPI(det, company_id, person_id) == null) {
                            remaining_saved = false;
                            break;
                        }
                    }

                    // Added check in case of a corrupt batch save
                    if(tempScoID == 0 & remaining_saved == false) {
                        DeleteScorecard(hdr);
                        return null;
                    }

                    // save period list
                    foreach (var period in scorecardInfo.Periods) {
                        // Periods take both the id and the company of the saved header.
                        period.scorecard_id = hdr.scorecard_id;
                        period.company_id = hdr.company_id;
                        if ((ScorecardPeriod)SelmelinBaseEntity.UpSert<ScorecardPeriod>(execute, person_id, company_id, period, null) == null) {
                            remaining_saved = false;
                            break;
                        }
                    }

                    // Added check in case of a corrupt batch save
                    if (tempScoID == 0 && remaining_saved == false) {
                        DeleteScorecard(hdr);
                        return null;
                    }

                    //Delete kpi list
                    if (tempScoID != 0 && scorecardInfo.DetailIdsToDelete != null)
                    {
                        foreach (int kpiId in scorecardInfo.DetailIdsToDelete)
                        {
                            ScorecardKPI detToDelete = GetScorecardKPI(kpiId);
                            if (detToDelete != null && detToDelete.scorecard_id == tempScoID)
                                DeleteScorecardKPI(detToDelete);
                        }
                    }
                    //Delete category list
                    if (tempScoID != 0 && scorecardInfo.CategoryIdsToDelete != null)
                    {
                        foreach (int categoryId in scorecardInfo.CategoryIdsToDelete)
                        {
                            ScorecardKPICategory catToDelete = GetScorecardKPICategory(categoryId);
                            if (catToDelete != null && catToDelete.scorecard_id == tempScoID)
                                execute.Delete<ScorecardKPICategory>(catToDelete);
                        }
                    }
                    //Delete period list
                    if (tempScoID != 0 && scorecardInfo.PeriodIdsToDelete != null)
                    {
                        foreach (int periodId in scorecardInfo.PeriodIdsToDelete)
                        {
                            ScorecardPeriod periodToDelete = GetScorecardPeriod(periodId);
                            if (periodToDelete != null && periodToDelete.scorecard_id == tempScoID)
                                execute.Delete<ScorecardPeriod>(periodToDelete);
                        }
                    }


                    // The details are regrouped for the caller: categories are sorted by
                    // order_number, and each category's KPIs follow in their own order_number
                    // order. For example, category 9 (order 1) and category 5 (order 2) put
                    // category 9's KPIs first. A KPI whose category_id matches no category is left
                    // out of the returned list.
                    scorecardInfo.Categories = scorecardInfo.Categories.OrderBy(d => d.order_number).ToList();

                    List<ScorecardKPI> tempDetails = scorecardInfo.Details.ToList();
                    scorecardInfo.Details.Clear();

                    foreach (var kpiCat in scorecardInfo.Categories) {
                        scorecardInfo.Details.AddRange(tempDetails.Where(q => q.category_id == kpiCat.category_id).OrderBy(q => q.order_number).ToList());
                    }

                    return scorecardInfo;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:SaveScorecard", "");

                return null;
            }
        }
        /// <summary>
        /// This checks a scale list that has already been sorted by limitfrom. Neighbouring ranges
        /// may touch: for example, 0-50 then 50-100 passes, but 0-60 then 50-100 fails. The list is
        /// used up by RemoveAt, so callers pass a copy. An empty list passes.
        /// </summary>
        private bool validateScaleRange(List<ScorecardKPIScale> list, ScorecardKPI thisKpi) {
            if (list.Count == 0)
                return true;
            //Validate that an entry where limitfrom > limitto is not the only entry
            if (list.Count == 1) {
                // This reversed-range check is reached only for the entry left last after the
                // removals in the branch below.
                if (list[0].limitto < list[0].limitfrom) {
                    thisKpi.ValidationResults.Add(new CustomValidationResult {
                        Field = "Scale",
                        ErrorMessage = "Make sure your KPI's scale is correct"
                    });

                    thisKpi.IsValid = false;
                    return false;
                }
                return true;
            } else {
                //The list is sorted by limitfrom, so each entry must end before the next one starts
                if (list[0].limitto <= list[1].limitfrom) {
                    // The first entry is dropped and the rest is checked again. For example, 0-50,
                    // 50-100, 100-150 recurses twice before the single-entry case returns true.
                    list.RemoveAt(0);
                    return validateScaleRange(list, thisKpi);
                } else {
                    thisKpi.ValidationResults.Add(new CustomValidationResult {
                        Field = "Scale",
                        ErrorMessage = "Make sure your KPI's scale is correct"
                    });

                    thisKpi.IsValid = false;
                    return false;
                }
            }
        }
        /// <summary>
        /// Runs the Publish validation first, then SaveScorecard, which runs its own Save
        /// validation and scale checks before anything is written. A Publish failure returns the
        /// model unchanged.
        /// </summary>
        public ScorecardInfo SubmitScorecard(ScorecardInfo scorecardInfo, int target_status, int company_id, int person_id, string language, string page_code)
        {
            try
            {
                var validate = ValidationHelpers.Validate(scorecardInfo, language, company_id, ValidationType.Publish);
                if (!validate)
                {
                    return scorecardInfo;
                }
                return SaveScorecard(scorecardInfo, target_status, company_id, person_id, language, page_code);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:SubmitScorecard", "");

                return null;
            }
        }
        /// <summary>
        /// Upserts one KPI, then its constraint, then its scales, then deletes the scale ids listed
        /// on the KPI. It returns the saved KPI, or null after the first failed step or a logged
        /// exception.
        /// </summary>
        public ScorecardKPI SaveScorecardKPI(ScorecardKPI scorecardKPI, int company_id, int person_id)
        {
            try
            {
                using (var execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    ScorecardKPI resultKPI = SelmelinBaseEntity.UpSert<ScorecardKPI>(execute, person_id, company_id, scorecardKPI, null);
                    if (resultKPI == null)
                        return null;
                    // A KPI without a constraint gets an empty one, so a constraint row is written
                    // for every saved KPI.
                    if (resultKPI.Constraint == null)
                        resultKPI.Constraint = new ScorecardKPIConstraint();
                    // The constraint is keyed from the saved KPI, so a newly inserted KPI passes
                    // its fresh kpi_id and the category id remapped in SaveScorecard.
                    resultKPI.Constraint.kpi_id = resultKPI.kpi_id;
                    resultKPI.Constraint.category_id = resultKPI.category_id;
                    resultKPI.Constraint.company_id = resultKPI.company_id;
                    resultKPI.Constraint.scorecard_id = resultKPI.scorecard_id;
                    // save constraint
                    if ((ScorecardKPIConstraint)SelmelinBaseEntity.UpSert<ScorecardKPIConstraint>(execute, person_id, company_id, resultKPI.Constraint, null) == null)
                        return null;
                    //save the cascading effects for KPI Items
                    if (resultKPI.Scales != null)
                    {
                        foreach (ScorecardKPIScale scale in resultKPI.Scales)
                        {
                            // Scales take the saved KPI's id and company before each is saved
                            // through SaveScorecardKPIScale.
                            scale.kpi_id = resultKPI.kpi_id;
                            scale.company_id = resultKPI.company_id;
                            if (SaveScorecardKPIScale(scale, company_id, person_id) == null)
                                return null;
                        }
                    }

                    //Clear the cascading effects for KPI Items
                    if (resultKPI.DetailIdsToDelete != null)
                    {
                        foreach (int scaleId in resultKPI.DetailIdsToDelete)
                        {
                            ScorecardKPIScale scaleToDelete = GetScorecardKPIScale(scaleId);
                            // A scale is deleted only if it exists and has the same company as the
                            // KPI.
                            if (scaleToDelete != null && scaleToDelete.company_id == resultKPI.company_id)
                                execute.Delete<ScorecardKPIScale>(scaleToDelete);
                        }
                    }
                    return resultKPI;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:SaveScorecardKPI", "");

                return null;
            }
        }
        /// <summary>
        /// Reads one KPI by id and attaches its constraint, or an empty one if none is found, and
        /// its scales, or an empty list if null comes back. A missing KPI raises an exception when
        /// the result is dereferenced; it is logged and null is returned.
        /// </summary>
        public ScorecardKPI GetScorecardKPI(int kpi_id)
        {
            try
            {
                PagingExtender paging = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode(){key="kpi_id", mark="equals", value=kpi_id.ToString()}
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>(),
                };

                object op = new ExpandoObject();
                using (var execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    op = execute.Select<ScorecardKPI>(paging.GetExtender<ScorecardKPI>(dbType.POSTGRES), single: false);
                }
                var list = ((List<ScorecardKPI>)op).FirstOrDefault();
                var constraint = GetScorecardKPIConstraint(list.kpi_id);
                list.Constraint = (constraint != null ? constraint : new ScorecardKPIConstraint());
                var scale = GetScorecardKPIScales(list.kpi_id);
                list.Scales = (scale != null ? scale : new List<ScorecardKPIScale>());
                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:GetScorecardKPI", kpi_id.ToString());

                return null;
            }
        }
        /// <summary>
        /// Reads every KPI of a scorecard sorted by order_number, then runs one constraint lookup
        /// and one scale lookup per KPI. Missing children are replaced by an empty constraint or an
        /// empty scale list. Returns null after logging any exception.
        /// </summary>
        public List<ScorecardKPI> GetScorecardKPIs(int scorecard_id)
        {
            try
            {
                PagingExtender paging = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode(){key="scorecard_id", mark="equals", value=scorecard_id.ToString()}
                    },
                    sort = new List<SortNode>
                    {
                        new SortNode(){ key="order_number", order= dbSortDirection.ASC }
                    },
                    quickFilter = new List<FilterNode>(),
                };

                object op = new ExpandoObject();
                using (var execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    op = execute.Select<ScorecardKPI>(paging.GetExtender<ScorecardKPI>(dbType.POSTGRES), single: false);
                }
                // The rows are sorted again in memory by order_number, so the returned order does
                // not depend on the sort passed in the query.
                var list = ((List<ScorecardKPI>)op).OrderBy(s => s.order_number).ToList();
                foreach (var detail in list)
                {
                    var constraint = GetScorecardKPIConstraint(detail.kpi_id);
                    detail.Constraint = (constraint != null ? constraint : new ScorecardKPIConstraint());
                    var scale = GetScorecardKPIScales(detail.kpi_id);
                    detail.Scales = (scale != null ? scale : new List<ScorecardKPIScale>());
                }
                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:GetScorecardKPIs", scorecard_id.ToString());

                return null;
            }
        }
        #endregion
    }
}
