using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Binarytree.Data.Configuration;
using Binarytree.Data;

using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using Dapper;
using Npgsql;

namespace SELMELIN.Data {
    public partial class QuestionnaireManager {

        /// <summary>
        /// Creates the list at most once per company. It first looks up a header with code
        /// 'Introductory List'; if one exists, that header is returned and no items are written.
        /// Otherwise it saves a new header and then saves 43 items coded "001" to "043" that point
        /// at the saved header's id. Because a later call finds the header and returns early, items
        /// are only ever written on the call that creates the header. The method returns null if
        /// the header save returns null.
        /// </summary>
        public MasterList CreateIntroductoryMasterList(int companyID, int createUser)
        {
            // Starts as null so that when no row matches, FirstOrDefault leaves it null and the
            // creation path below runs.
            MasterList mListHeader = null;
            // The using statement disposes the SQLExecute as soon as the lookup ends. companyID is
            // an int, so only digits are placed into the query text.
            using (var sqlHeader = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                mListHeader = sqlHeader.Query<MasterList>($"select * from master_list_header where company_id={companyID} AND code='Introductory List';").FirstOrDefault();

            // An existing header from the database is returned as is; its items are neither
            // checked nor added again.
            if (mListHeader != null)
                return mListHeader;

            // One manager instance saves the header and then every item, so the items are written
            // through the same object that produced the saved header.
            Data.Management.MasterListManager mlManager = new Data.Management.MasterListManager();

            // The code here must equal the literal used in the lookup query above, or later calls
            // would not find this header and would create another one. id starts at 0, and the
            // header object used afterwards is the one returned by the save.
            mListHeader = new MasterList { 
                id= 0,
                company_id= companyID,
                create_date= DateTime.Now,
                last_update= DateTime.Now,
                create_user= createUser,
                last_user= createUser,
                code= "Introductory List",
                title= "Car Manufacturers Brands",
                comments= "This list is used to demonstrate the Master Lists mechanics in association with Questionnaires.Feel free to delete this list if you have no use for it!"
            };

            // The saved header replaces the local one, so mListHeader.id below is the value
            // produced by the save. A null result skips all item creation and the method returns
            // null.
            mListHeader = mlManager.SaveIntroductoryMasterList(mListHeader);
            if (mListHeader != null) {
                // Items are collected first and then saved in list order. Their codes run from
                // "001" to "043" in the order they are added, not in title order.
                List<MasterListItem> mListItems = new List<MasterListItem>();

                // Every item shares the same company, the same creating and last user, is_deleted
                // false, is_used true, empty description and comments, and the saved header id.
                // DateTime.Now is read separately for create_date and last_update, so the two
                // values can differ by a few ticks.
                mListItems.Add(new MasterListItem() {
                    company_id=companyID, 
                    create_date= DateTime.Now, 
                    create_user= createUser, 
                    last_update= DateTime.Now, 
                    last_user= createUser, 
                    is_deleted= false, 
                    is_used= true, 
                    master_list_id= mListHeader.id, 
                    id= 0, 
                    code= "001", 
                    title= "Alfa Romeo", 
                    description= "",
                    comments= ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "002",
                    title = "Chrysler",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "003",
                    title = "Citroen",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "004",
                    title = "Corvette",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "005",
                    title = "Dacia",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "006",
                    title = "Daijatsu",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "007",
                    title = "Dodge",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "008",
                    title = "DS",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "009",
                    title = "Ferrari",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "010",
                    title = "Fiat",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "011",
                    title = "Ford",
                    description = "",
                    comments = ""
                });

                // Codes follow insertion order rather than the alphabet, so Abarth gets "012"
                // right after Ford's "011".
                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "012",
                    title = "Abarth",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "013",
                    title = "Genesis",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "014",
                    title = "Honda",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "015",
                    title = "Hummer",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "016",
                    title = "Hyundai",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "017",
                    title = "Isuzu",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "018",
                    title = "Jeep",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "019",
                    title = "Kia",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "020",
                    title = "Jaguar",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "021",
                    title = "Lexus",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "022",
                    title = "Land Rover",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "023",
                    title = "Aston Martin",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "024",
                    title = "Lotus",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "025",
                    title = "Mazda",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "026",
                    title = "Mercedes - Benz",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "027",
                    title = "BMW",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "028",
                    title = "Mini",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "029",
                    title = "Nissan",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "030",
                    title = "Mitsubishi",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "031",
                    title = "Peugeot",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "032",
                    title = "Porsche",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "033",
                    title = "Renault",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "034",
                    title = "Audi",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "035",
                    title = "Saab",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "036",
                    title = "SEAT",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "037",
                    title = "Skoda",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "038",
                    title = "Smart",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "039",
                    title = "Subaru",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "040",
                    title = "Toyota",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "041",
                    title = "Rolls Royce",
                    description = "",
                    comments = ""
                });

                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "042",
                    title = "Volkswagen",
                    description = "",
                    comments = ""
                });

                // Last of the 43 items. Adding an entry after this one means continuing with code
                // "044" to keep the three-digit numbering.
                mListItems.Add(new MasterListItem()
                {
                    company_id = companyID,
                    create_date = DateTime.Now,
                    create_user = createUser,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    is_deleted = false,
                    is_used = true,
                    master_list_id = mListHeader.id,
                    id = 0,
                    code = "043",
                    title = "Volvo",
                    description = "",
                    comments = ""
                });

                // Each item is saved one at a time, in the order added. The value returned by each
                // save is not examined, and the header is returned whatever those saves produced.
                mListItems.ForEach(i =>
                {
                    mlManager.SaveIntroductoryMasterListItem(i);
                });
            }

            // Returns either the newly saved header or null when the header save returned null.
            // The branch that finds an existing header has already returned earlier.
            return mListHeader;
        }

        /// <summary>
        /// Returns true when at least one questionnaire_answer row has the given id. Any exception
        /// is logged and reported as false, so false means either that no such answer exists or
        /// that the query failed.
        /// </summary>
        public bool QuestionnaireAnswerExists(int questAnswerID)
        {
            try {
                // count(*) always yields exactly one row, so FirstOrDefault reads the count
                // itself, which is 0 when no answer matches.
                var qSQL = $"select count(*) from questionnaire_answer where questionnaire_answer_id = {questAnswerID.ToString()}";

                using (var sql = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                    return sql.Query<int>(qSQL).FirstOrDefault() > 0;
            } catch (Exception e) {
                // The log entry records the exception message together with the answer id that was
                // being checked.
                Data.ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireIDByQuestAnswID", $"Questionnaire Answer ID :{questAnswerID.ToString()}");
                return false;
            }
        }
        /// <summary>
        /// Reads questionnaire_id for one answer id. When no row matches, indexing [0] on the empty
        /// result throws and the catch turns that into 0. A result of 0 therefore covers both a
        /// missing answer and a failed query.
        /// </summary>
        public int GetQuestionnaireIDByQuestAnswID(int questAnswerID)
        {
            try {
                // questAnswerID is an int, so only digits are interpolated into the query.
                var qSQL = $"select questionnaire_id from questionnaire_answer where questionnaire_answer_id = {questAnswerID.ToString()};";

                using (var sql = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                    return sql.Query<int>(qSQL)[0];
            } catch (Exception e) {
                Data.ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireIDByQuestAnswID", $"Questionnaire Answer ID :{questAnswerID.ToString()}");
                return 0;
            }
        }
        /// <summary>
        /// Loads every question type in the "en" language through listManager on the db field and
        /// returns the description of the one whose id matches. There are three distinct outcomes:
        /// the description when found, an empty string when no type has that id, and null when
        /// loading throws.
        /// </summary>
        public string GetQuestTypeDescription(int questionTypeID)
        {
            try {
                // A new listManager is built over db on each call, so the question types are
                // reloaded every time this method runs.
                listManager qManager = new listManager(db);
                var allQuestTypes = qManager.QuestionnaireQuestionTypes("en");

                // The list is searched once to test for a match and again to read the description.
                // Both searches use the same predicate and therefore return the same element.
                if (allQuestTypes.FirstOrDefault(q => q.id == questionTypeID) != null)
                    return allQuestTypes.FirstOrDefault(q => q.id == questionTypeID).description;
                else
                    return string.Empty;
            } catch (Exception e) {
                // The exception message is passed both as the message and as the context argument
                // of the log call.
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestTypeDescription", e.Message);
                return null;
            }
        }
        /// <summary>
        /// Validates a pool header and each of its questions, collecting every error instead of
        /// stopping at the first. The header's result list and IsValid are reset first. Each
        /// question's result list is reset, and IsValid on a question is only ever set to false
        /// here; a question that passes keeps whatever IsValid value it already had. Returns true
        /// only when the title is present and no question collected any error.
        /// </summary>
        public bool ValidateQuestionnairePool(QuestionnairePoolInfo poolInfo)
        {
            bool poolValid = true;

            // A fresh list on each call keeps repeated validation of the same pool from piling up
            // duplicate messages.
            poolInfo.Header.ValidationResults = new List<CustomValidationResult>();
            poolInfo.Header.IsValid = true;

            // Whitespace-only titles count as missing, like null or empty ones.
            if (String.IsNullOrWhiteSpace(poolInfo.Header.title)) {
                poolInfo.Header.IsValid = false;
                poolInfo.Header.ValidationResults.Add(new CustomValidationResult { Field= "Title", ErrorMessage="Field Title is required." });
                poolValid = false;
            }

            // Questions are validated even after the header fails, so the caller receives all
            // messages in a single pass.
            foreach (var q in poolInfo.Details) {
                // Each question gets a new list, so errors from an earlier run are dropped before
                // the new checks add their own.
                q.ValidationResults = new List<CustomValidationResult>();

                if (String.IsNullOrWhiteSpace(q.description))
                    q.ValidationResults.Add(new CustomValidationResult { Field= "Description", ErrorMessage= "Field Description is required." });

                // question_type is stored as an int and compared with the QuestionType enum values
                // through casts. Types without a case get only the description check above.
                switch (q.question_type) {
                    // A multiple-answer question needs at least two choices to offer; one or zero
                    // choices adds an error.
                    case (int)QuestionType.MultipleMany:
                        if (q.Choices.Count < 2)
                            q.ValidationResults.Add(new CustomValidationResult { Field = "Choices", ErrorMessage = "Field Choices requires at least 2 Choices." });
                        break;
                    // Boolean questions use the same rule of at least two choices.
                    case (int)QuestionType.Boolean:
                        if (q.Choices.Count < 2)
                             q.ValidationResults.Add(new CustomValidationResult { Field= "Choices", ErrorMessage= "Field Choices requires at least 2 Choices." });
                        break;
                    // Range sliders keep from, to and step as strings. Each string that is not an
                    // int adds its own error, and gone stays true only if all three parse.
                    case (int)QuestionType.RangeSlider:
                        int rFrom = 0;
                        int rTo = 0;
                        int step = 0;
                        // When gone is false, the numeric checks below are skipped, so a field
                        // that failed to parse never produces extra range errors from its default
                        // value of 0.
                        bool gone = true;
                        if (!int.TryParse(q.range_from, out rFrom)) {
                            q.ValidationResults.Add(new CustomValidationResult { Field= "Range From", ErrorMessage= "Field Range From Is Not A Valid Number." });
                            gone = false;
                        }

                        if (!int.TryParse(q.range_to, out rTo)) {
                            q.ValidationResults.Add(new CustomValidationResult { Field= "Range To", ErrorMessage= "Field Range To Is Not A Valid Number." });
                            gone = false;
                        }

                        if (!int.TryParse(q.range_step, out step)) {
                            q.ValidationResults.Add(new CustomValidationResult { Field= "Range Step", ErrorMessage= "Field Range Step Is Not A Valid Number." });
                            gone = false;
                        }

                        if (gone) {
                            // A range needs from strictly below to. For example, from 10 and to 10
                            // is rejected.
                            if (rFrom >= rTo)
                                q.ValidationResults.Add(new CustomValidationResult { Field= "Range From", ErrorMessage= "Field Range From Must Be Less Than Range To." });

                            // One step from the start must not pass the end. From 0, to 10, step
                            // 15 gives 15 > 10 and adds this error.
                            if ((rFrom + step) > rTo)
                                q.ValidationResults.Add(new CustomValidationResult { Field= "Range Step", ErrorMessage= "Field Range Step Must Allow At Least One Step From Range From." });

                            // The span must be an exact multiple of the step. From 0, to 10, step
                            // 3 leaves 10 % 3 = 1 and is rejected, while step 5 leaves 0 and
                            // passes. Checking step == 0 first short-circuits the expression
                            // before the modulo, which would otherwise divide by zero. Several
                            // range errors can be added for the same question in one run.
                            if (step == 0 || (rTo - rFrom) % step != 0)
                                q.ValidationResults.Add(new CustomValidationResult { Field= "Range Step", ErrorMessage= "Field Range Step Allows Stepping Over Range To." });
                        }
                        break;
                    default:
                        break;
                }

                // Any error on a question marks that question invalid and also makes the whole
                // pool fail.
                if (q.ValidationResults.Count > 0) {
                    q.IsValid = false;
                    poolValid = false;
                }
            }

            return poolValid;
        }
        /// <summary>
        /// Clears and recomputes a section's errors. The title is always required, and under
        /// ValidationType.Full the section must ask at least one fixed or pooled question. When a
        /// random pool is given, number_of_questions is clamped to the pool size without reporting
        /// an error. Nothing is returned; the outcome lives in section.ValidationResults and
        /// section.IsValid.
        /// </summary>
        public void ValidateSection(QuestionnaireSection section, QuestionnairePoolInfo randomPool, ValidationType valType)
        {
            try {
                // Clear empties the existing list in place, which assumes the section already has
                // a list. If that list is null, the resulting exception goes to the catch below.
                section.ValidationResults.Clear();

                if (String.IsNullOrWhiteSpace(section.title))
                    section.ValidationResults.Add(new CustomValidationResult { Field= "Title", ErrorMessage= "Field Title can not be empty" });

                // Only full validation requires questions. Any other ValidationType accepts a
                // section that has no questions yet.
                if (valType == ValidationType.Full)
                    if (section.fixed_questions == 0 && section.number_of_questions == 0) 
                        section.ValidationResults.Add(new CustomValidationResult { Field = "Questions", ErrorMessage = "Section Requires Questions" });

                // Clamping example: the section asks for 12 questions but the pool has 8 details,
                // so number_of_questions becomes 8. Because this runs after the Full check, a
                // value clamped down to 0 in this call does not add the "Section Requires
                // Questions" error until the next validation.
                if (randomPool != null)
                    if (section.number_of_questions > randomPool.Details.Count())
                        section.number_of_questions = randomPool.Details.Count();             

                // IsValid is only set to false here and never back to true, so a section that now
                // passes keeps its previous flag.
                if (section.ValidationResults.Count > 0)
                    section.IsValid = false;
            } catch (Exception e) {
                // Exceptions are logged with the section id and swallowed, so the section keeps
                // whatever results were added before the failure.
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:ValidateSection", $"Section ID: {section.questionnaire_section_id}");
            }
        }
        /// <summary>
        /// Rejects a questionnaire exposed by URL when any other exposed questionnaire of the same
        /// company, in status '20' or '40' and with overlapping dates, targets at least one of the
        /// same stores. Both sides' store targets are expanded to store ids, and groups are
        /// expanded to their member stores. Each shared store adds its own error and sets the
        /// header invalid. The method returns the header's IsValid, which it never sets to true,
        /// and any exception returns false.
        /// </summary>
        public bool ValidateExposedQuestionnaireSingularity(QuestionnaireInfo questInfo, int companyID)
        {
            //Get all Questionnaines that exposed via url in a timestamp…
            try {
                CompanyManager cManager = new CompanyManager(db);
                // The candidates are other exposed questionnaires of the same company, excluding
                // the one being checked, whose status is '20' or '40'. They match when their start
                // date falls inside the new date range, when they start on or before it and end
                // inside it, or when they span all of it. {0} and {1} are the new start and end
                // dates, {2} is the company, and
                // {3} is the questionnaire being checked.
                string qSQL = @"select *
                                    from questionnaire
                                    where expose_via_url = true AND company_id = {2} AND questionnaire_id <> {3} AND (status = '40' OR status = '20')
                                    AND (( start_date >= '{0}' and start_date  <= '{1}' )
                                    OR ( start_date <= '{0}' and ( end_date >= '{0}' and end_date <= '{1}' ))
                                    OR ( start_date <= '{0}' and end_date >= '{1}' ));";

                // Only the day part of each date goes into the query, in yyyy-MM-dd form. The
                // arguments fill the placeholders in order: {0} start, {1} end, {2} company, {3}
                // the questionnaire's own id, which keeps it from matching itself.
                qSQL = string.Format(qSQL, questInfo.Header.start_date.ToString("yyyy-MM-dd"), questInfo.Header.end_date.ToString("yyyy-MM-dd"), companyID, questInfo.Header.questionnaire_id.ToString());

                // Replaced by the query result. The empty list is what remains if the query
                // throws.
                List<Questionnaire> exposedQuests = new List<Questionnaire>();

                using (var sql = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo())) {
                    exposedQuests = sql.Query<Questionnaire>(qSQL);
                }

                //Evaluate the above Questionnaires in terms of: Store Targets in common with current Questionnaire.
                //Build entire Store Targets of questInfo
                HashSet<int> newStoreIDs = new HashSet<int>();
                // Holds the stores targeted by all overlapping questionnaires merged together. A
                // conflict therefore names the store but not the questionnaire that holds it.
                HashSet<int> existingStoreIDs = new HashSet<int>();
                // The same list collects the new questionnaire's stores first and is cleared
                // before it collects the existing ones.
                var items = new List<int>();

                // Token parsing: "s_12" adds the store_id of the company store returned for id 12,
                // "d_3" adds every store in group 3 of this company, and any other prefix is
                // ignored. An empty target_stores splits into one empty token and contributes
                // nothing. A bare "s" or "d" without an underscore makes the [1] index throw,
                // which ends in the catch and returns false.
                foreach (var s in questInfo.Header.target_stores.Split(','))
                    if (s.Split('_')[0] == "s")
                        items.Add(cManager.getCompanyStoreByID(int.Parse(s.Split('_')[1])).store_id);
                    else if (s.Split('_')[0] == "d")
                        items.AddRange(cManager.GetStoresByGroup(companyID, int.Parse(s.Split('_')[1])));
           
                // The set removes duplicates, so a store targeted both directly and through a
                // group is checked only once.
                newStoreIDs = new HashSet<int>(items);

                //Build entire Store Targets of exposedTests
                items.Clear();

                // The query restricts these questionnaires to the same company, so resolving their
                // groups with the current companyID covers the right stores.
                foreach (var q in exposedQuests)
                    foreach (var s in q.target_stores.Split(','))
                        if (s.Split('_')[0] == "s")
                            items.Add(cManager.getCompanyStoreByID(int.Parse(s.Split('_')[1])).store_id);
                        else if (s.Split('_')[0] == "d")
                            items.AddRange(cManager.GetStoresByGroup(companyID, int.Parse(s.Split('_')[1])));

                existingStoreIDs = new HashSet<int>(items);

                // Holds the store whose description goes into each conflict message.
                CompanyStore failedStoreID = null;

                // One message per shared store. For example, two shared stores give two errors,
                // and both set IsValid to false.
                foreach (var id in newStoreIDs)             
                    if (existingStoreIDs.Contains(id)) {
                        //This particular Stores is a target of an exposed Questionnaire on the given timestamp
                        failedStoreID = cManager.getCompanyStoreByID(id);
                        // ValidationResults is added to without being created here, so the caller
                        // must have initialised the header's list before calling.
                        questInfo.Header.ValidationResults.Add(new CustomValidationResult { Field = "Store Targets", ErrorMessage = $"There Is Already an Exposed Questionnaire for Store: {failedStoreID.description}" });
                        questInfo.Header.IsValid = false;
                    }
                    
                // If the header was already invalid from earlier checks, this returns false even
                // when no store is shared.
                return questInfo.Header.IsValid;
            } catch (Exception e) {
                // A failure is reported as false, just like a real conflict, and no validation
                // message is added for it.
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:ValidateExposedQuestionnaire", string.Empty);
                return false;
            }
        }
        
        /// <summary>
        /// Besides the rules in the comments below, any exception, including a person with no role
        /// at the store, is logged and makes the person ineligible.
        /// </summary>
        public bool ValidateQuestionnaireTarget(Questionnaire questHeader, int personID, int storeID, int companyID)
        {
            //A user can complete a Questionnaire if passes at least one of the Targets Filter or the Store Targets Filter
            //If both Targets and Store Targets are set then a user can complete only if passes both of the Targets Filter and the Store Targets Filter
            try {
                // The company manager supplies both the person's role at the store and the groups
                // the store belongs to.
                CompanyManager cManager = new CompanyManager(db);

                //Get Store Roles for Person in StoreID
                int personStoreRoles = cManager.GetPersonStoreRoles(companyID, storeID, personID).FirstOrDefault().role_id;

                //Get Groups for StoreID
                string storeGroups = string.Empty;
                // The store's groups are turned into the same "d_<id>" token form used in
                // target_stores, so IsStoreInStoresTargets can compare them as plain strings.
                var grStores = cManager.getGroupStoresByStoreID(storeID);
                // Tokens are built only when the store belongs to a group. Otherwise storeGroups
                // stays empty and Substring never runs on an empty string.
                if (grStores != null && grStores.Count > 0) {
                    // Each group adds its token followed by a comma. For example, groups 4 and 7
                    // give "d_4,d_7,".
                    grStores.ForEach(sg => storeGroups += $"d_{sg.store_group_id},");
                    // Drops the trailing comma, so "d_4,d_7," becomes "d_4,d_7".
                    storeGroups = storeGroups.Substring(0, storeGroups.Length - 1);
                }

                // The decision depends on which filter strings hold text: neither set gives false,
                // only stores checks stores, only targets checks the person, and both require both
                // checks to pass. Whitespace-only strings count as unset.
                if (string.IsNullOrWhiteSpace(questHeader.target))
                    if (string.IsNullOrWhiteSpace(questHeader.target_stores))
                        return false; //None of the two filters was set - presumably never occurs.
                    else
                        return IsStoreInStoresTargets(questHeader.target_stores, storeID, storeGroups);//Check only Store Targets Filter if user passes the Questionnaire
                else
                    if (string.IsNullOrWhiteSpace(questHeader.target_stores))
                        return IsPersonInUserTargets(questHeader.target, personID, personStoreRoles, companyID, storeID);//Check only Targets Filter if user passes the Questionnaire
                    else
                        return IsStoreInStoresTargets(questHeader.target_stores, storeID, storeGroups) && IsPersonInUserTargets(questHeader.target, personID, personStoreRoles, companyID, storeID);//Check both  Filters if user passes the Questionnaire.
            } catch (Exception e) {
                // The log context records the questionnaire and person ids for the failed check.
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:ValidateQuestionnaireTarget", $"QuestID: {questHeader.questionnaire_id.ToString()} | PersonID:{personID.ToString()}");
                return false;
            }
        }
        /// <summary>
        /// Returns true when the store is targeted directly by an "s_&lt;storeID&gt;" token or
        /// through any group token it belongs to. Comparisons are exact string matches, so a token
        /// with surrounding spaces such as " d_7" does not match "d_7". Example: targets "s_5,d_7"
        /// with store 9 in groups "d_4,d_7" finds no direct match, but d_7 matches, so the result
        /// is true.
        /// </summary>
        public bool IsStoreInStoresTargets(string storeTargets, int storeID, string storeGroups)
        {
            try {
                PersonManager pManager = new PersonManager(db);
                // Both inputs are split on commas into token lists; a null storeTargets throws
                // here and the catch returns false.
                List<string> s_targets = storeTargets.Split(',').ToList();
                List<string> s_groups = storeGroups.Split(',').ToList();
                // The store's own token is built in the same "s_<id>" form that appears in target
                // strings.
                string s_id = $"s_{storeID.ToString()}";
                var directStore = s_targets.Any(s => s == s_id); // (see is the store itself within store targets)
                //Is any store group to which the store belongs present in the store targets?
                var storeGroup = s_targets.Any(t => s_groups.Any(sg => sg == t));

                // Either kind of match is enough: the store itself being targeted or any of its
                // groups being targeted.
                return directStore || storeGroup;
            } catch (Exception e) {
                // The log context records the store id and the raw target string that was being
                // checked.
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:IsStoreInStoresTargets", $"StoreID: {storeID.ToString()} | storeTargets: {storeTargets}");
                return false;
            }

        }
    }
}
