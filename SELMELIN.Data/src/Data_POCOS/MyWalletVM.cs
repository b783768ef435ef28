/*
 * Builds the wallet screen model for the logged-in user. PrepareMyWalletModel fetches simple spifs
 * as messages and competition spifs as competitions, using the current time and the toggles in
 * AdvancedSearchFilters. It then fetches an earnings total whose kind FindSpifTotalType picks from
 * the same toggles. MyWalletMessages and MyWalletCompetitions build near-identical PostgreSQL
 * queries that differ only in the spif type they select. Rows map onto the classes through column
 * aliases that match the property names. Both queries read CurrentProfile.LoginUser, so a user
 * must be logged in before the model is built.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.Spif;
using SELMELIN.Utilities;
using Selmelin.Data.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Enum = SELMELIN.POCOs.Enums;

namespace SELMELIN.Data.Data_POCOS
{
    /// <summary>
    /// Page model for the wallet screen. PrepareMyWalletModel fills all of it in one call; setting
    /// the properties by hand skips the rounding and ordering that method applies.
    /// </summary>
    public class MyWalletVM : BasePageConfig
    {
        /// <summary> Holds list of messages </summary>
        public List<MyWalletMessages> Messages { get; set; }

        /// <summary> Holds list of competitions </summary>
        public List<MyWalletCompetitions> Competitions { get; set; }

        /// <summary> Holds spif total earnings </summary>
        public SPIFTotal Total { get; set; }

        /// <summary> Collection of reward types  </summary>
        public Dictionary<string, string> reward_type { get; set; }

        /// <summary> Collection of spif types  </summary>
        public Dictionary<string, string> spif_type { get; set; }

        /// <summary>
        /// Steps run in a fixed order: query messages and competitions, sort and round them, fetch
        /// and round the total, then attach the page config and lookup dictionaries. Any exception
        /// at any step discards the partly built model.
        /// </summary>
        public static MyWalletVM PrepareMyWalletModel(AdvancedSearchFilters filtres, bool isAdvancedSearch, PageConfig pageConfig = null)
        {

            try
            {
                MyWalletVM result = new MyWalletVM();
                // The round-trip "o" format yields an ISO 8601 string with the local offset. The
                // same string is passed to both queries, so messages and competitions are checked
                // against one instant.
                string now = DateTime.Now.ToString("o");

                result.Messages = MyWalletMessages.GetMessages(now, filtres.MessagesFavouritesChosen, filtres.ActiveChosen);

                // The SQL orders by ID, but the screen shows the newest start date first, so the
                // list is re-sorted here.
                result.Messages = result.Messages.OrderByDescending(m => m.StartDate).ToList();

                foreach (var item in result.Messages)
                {
                    // Math.Round on decimal rounds half to even by default, so 2.345 becomes 2.34
                    // and 2.355 becomes 2.36.
                    item.RewardValue = Math.Round(item.RewardValue, 2);
                }

                result.Competitions = MyWalletCompetitions.GetCompetitions(now, filtres.CompetitionsFavouritesChosen, filtres.ActiveChosen);

                result.Competitions = result.Competitions.OrderByDescending(c => c.StartDate).ToList();

                foreach (var item in result.Competitions)
                {
                    item.RewardValue = Math.Round(item.RewardValue, 2);
                }

                // The plain screen always passes the fixed code 90. Advanced search passes the
                // code that FindSpifTotalType derives from the three toggles.
                if (!isAdvancedSearch)
                {
                    result.Total = SpifHelperMethods.GetTotal(90);
                }
                else
                {
                    result.Total = SpifHelperMethods.GetTotal(AdvancedSearchFilters.FindSpifTotalType(filtres));
                }

                // The four totals are rounded the same half-to-even way as the reward values. If
                // GetTotal returned null, these lines would throw and the catch below would take
                // over.
                result.Total.total_locked_money = Math.Round(result.Total.total_locked_money, 2);
                result.Total.total_trend_money = Math.Round(result.Total.total_trend_money, 2);
                result.Total.total_locked_points = Math.Round(result.Total.total_locked_points, 2);
                result.Total.total_trend_points = Math.Round(result.Total.total_trend_points, 2);
                // Activity
                #region logData
                var activityService = new ActivityService(0, "");
                #endregion
                // pageConfig is assigned only when the caller supplies one; otherwise the property
                // keeps whatever BasePageConfig gives it.
                if (pageConfig != null)
                {
                    result.pageConfig = pageConfig;
                }
                // reward_type and spif_type are filled by the ToDictionary extension, called on a
                // SPIFRewardType value and on the default SpifType value.
                result.reward_type = Enum.SPIFRewardType.money.ToDictionary();
                result.spif_type = default(Enum.SpifType).ToDictionary();
                return result;
            }
            catch
            {
                // Any failure, including a database error or a missing login, yields a fresh model
                // whose lists and Total are null, not a partial one.
                return new MyWalletVM();
            }
        }
    }

    /// <summary>
    /// One row per simple spif the current user takes part in, as returned by GetMessages.
    /// </summary>
    public class MyWalletMessages
    {
        public int ID { get; set; }
        public string Description { get; set; }
        public string HoverMessage { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsFavourite { get; set; }
        public int RewardType { get; set; }
        public decimal RewardValue { get; set; }
        public bool IsLocked { get; set; }
        /// <summary>
        /// This holds the user's result_value from the scorecard or basic-sales result table, cast
        /// to int. It is 0 when the user has no result row.
        /// </summary>
        public int ranking_data { get; set; }

        /// <summary>
        /// The result depends on three inputs: currentTime only bounds the active window,
        /// showFavourites narrows to starred spifs, and showActive switches between the live and
        /// the finished statuses.
        /// </summary>
        public static List<MyWalletMessages> GetMessages(string currentTime, bool showFavourites = false, bool showActive = true)
        {
            // A null time becomes an empty string. Single quotes are doubled so the value stays
            // inside its SQL literal; for example, a'b becomes a''b.
            currentTime = (currentTime ?? "").Replace("'", "''");

            string andSpifFavourite = "";
            if (showFavourites)
            {
                andSpifFavourite = " and spif_favourite.is_favourite = 'true' ";
            }

            if (!showActive)
            {
                // When showActive is false, the filter keeps pending-finalization and closed spifs
                // with no date check at all.
                andSpifFavourite += $" and status in ({(int)Enum.SPIFStatusDescr.PendingFinalization},{(int)Enum.SPIFStatusDescr.Closed})";
            }
            else
            {
                // When showActive is true, the filter keeps published spifs whose start_date is on
                // or before now and whose end_date is on or after it.
                andSpifFavourite += " and status = " + (int)Enum.SPIFStatusDescr.Published + " and start_date <= '" + currentTime + "' and end_date >= '" + currentTime + "'";
            }

            // Both halves select simple spifs for the logged-in person. The first half takes the
            // ranking from scorecard results and keeps only scorecard conditions; the second takes
            // it from basic-sales results and keeps only basic-sales conditions. DISTINCT ON keeps
            // one row per spif_id within each half, and UNION drops rows that are identical across
            // halves. LPAD pads the ID, so spif 42 shows as "00042 - " followed by the title.
            string sqlQuery = "select distinct on(spif_header.spif_id) spif_header.spif_id ID,LPAD(spif_header.spif_id::text, 5, '0') || ' - ' || spif_header.title Description,spif_header.description HoverMessage,spif_header.start_date StartDate,spif_header.end_date EndDate,coalesce(spif_favourite.is_favourite,false) IsFavourite,spif_salesman_details.reward_type as RewardType,spif_salesman_details.reward_value RewardValue,spif_salesman_details.spif_is_locked IsLocked, COALESCE((select result_value::int from spif_condition_scorecard_result where spif_id = spif_header.spif_id AND employee_code = ( select employee_code from person where person_id = spif_salesman_details.person_id  )),0) ranking_data from spif_header join spif_salesman_details on spif_header.spif_id = spif_salesman_details.spif_header_id LEFT JOIN spif_favourite ON (spif_header.spif_id = spif_favourite.spif_id and spif_favourite.person_id = spif_salesman_details.person_id) LEFT JOIN spif_condition ON  spif_condition.spif_id=spif_header.spif_id where spif_header.spif_type=" + (int)Enum.SpifType.simple + andSpifFavourite + " and spif_condition.criteria_type="+(int)Enum.SPIFConditionCriteria.Scorecard+" and spif_salesman_details.person_id = " + CurrentProfile.LoginUser.person_id

                          + " UNION select distinct on(spif_header.spif_id) spif_header.spif_id ID,LPAD(spif_header.spif_id::text, 5, '0') || ' - ' || spif_header.title Description,spif_header.description HoverMessage,spif_header.start_date StartDate,spif_header.end_date EndDate,coalesce(spif_favourite.is_favourite,false) IsFavourite,spif_salesman_details.reward_type as RewardType,spif_salesman_details.reward_value RewardValue,spif_salesman_details.spif_is_locked IsLocked, COALESCE((select result_value::int from spif_condition_basic_sales_result where spif_id = spif_header.spif_id AND employee_code = ( select employee_code from person where person_id = spif_salesman_details.person_id  )),0) ranking_data from spif_header join spif_salesman_details on spif_header.spif_id = spif_salesman_details.spif_header_id LEFT JOIN spif_favourite ON (spif_header.spif_id = spif_favourite.spif_id and spif_favourite.person_id = spif_salesman_details.person_id) LEFT JOIN spif_condition ON  spif_condition.spif_id=spif_header.spif_id where spif_header.spif_type=" + (int)Enum.SpifType.simple + andSpifFavourite + " and spif_condition.criteria_type="+(int)Enum.SPIFConditionCriteria.BasicSales+" and spif_salesman_details.person_id = " + CurrentProfile.LoginUser.person_id
                          + " order by ID;";

            // Column aliases such as ID, Description and RewardValue match the property names of
            // this class, which lets each row land on an instance.
            return DataManager.SQLExecute.QueryList<MyWalletMessages>(sqlQuery);
        }
    }

    /// <summary>
    /// Same row shape as MyWalletMessages, but GetCompetitions fills it with competition spifs.
    /// </summary>
    public class MyWalletCompetitions
    {
        public int ID { get; set; }
        public string Description { get; set; }
        public string HoverMessage { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsFavourite { get; set; }
        public int RewardType { get; set; }
        public decimal RewardValue { get; set; }
        public bool IsLocked { get; set; }
        public int ranking_data { get; set; }

        /// <summary>
        /// Builds the same filters as GetMessages but selects competition spifs. Any change to one
        /// query usually has to be made in the other too.
        /// </summary>
        public static List<MyWalletCompetitions> GetCompetitions(string currentTime, bool showFavourites = false, bool showActive = true)
        {
            string sqlQuery;

            // The time string is escaped the same way as in GetMessages before it is concatenated
            // into the SQL.
            currentTime = (currentTime ?? "").Replace("'", "''");

            string andSpifFavourite = "";
            if (showFavourites)
            {
                andSpifFavourite = " and spif_favourite.is_favourite = 'true' ";
            }


            // The status and date filter appended here has the same meaning as in GetMessages.
            if (!showActive)
            {
                andSpifFavourite += $" and status in ({(int)Enum.SPIFStatusDescr.PendingFinalization},{(int)Enum.SPIFStatusDescr.Closed})";
            }
            else
            {
                andSpifFavourite += " and status = " + (int)Enum.SPIFStatusDescr.Published + " and start_date <= '" + currentTime + "' and end_date >= '" + currentTime + "'";
            }


            // Two halves, as in GetMessages, split by scorecard or basic-sales criteria, with
            // spif_type set to competition. A spif with no matching spif_condition row drops out,
            // because criteria_type is tested in the WHERE clause.
            sqlQuery = " select distinct on(spif_header.spif_id) spif_header.spif_id ID, LPAD(spif_header.spif_id::text, 5, '0') || ' - ' || spif_header.title Description,spif_header.description HoverMessage,spif_header.start_date StartDate,spif_header.end_date EndDate,coalesce(spif_favourite.is_favourite,false) IsFavourite,spif_salesman_details.reward_type as RewardType,spif_salesman_details.reward_value RewardValue,spif_salesman_details.spif_is_locked IsLocked , COALESCE((select result_value::int from spif_condition_scorecard_result where spif_id = spif_header.spif_id AND employee_code = ( select employee_code from person where person_id = spif_salesman_details.person_id  )),0) ranking_data from spif_header join spif_salesman_details on spif_header.spif_id = spif_salesman_details.spif_header_id LEFT JOIN spif_favourite ON (spif_header.spif_id = spif_favourite.spif_id and spif_favourite.person_id = spif_salesman_details.person_id) LEFT JOIN spif_condition ON  spif_condition.spif_id=spif_header.spif_id where spif_header.spif_type= " + (int)Enum.SpifType.competition + andSpifFavourite + "and spif_condition.criteria_type="+(int)Enum.SPIFConditionCriteria.Scorecard+" and spif_salesman_details.person_id = " + CurrentProfile.LoginUser.person_id
                              + " UNION select distinct on(spif_header.spif_id) spif_header.spif_id ID, LPAD(spif_header.spif_id::text, 5, '0') || ' - ' || spif_header.title Description,spif_header.description HoverMessage,spif_header.start_date StartDate,spif_header.end_date EndDate,coalesce(spif_favourite.is_favourite,false) IsFavourite,spif_salesman_details.reward_type as RewardType,spif_salesman_details.reward_value RewardValue,spif_salesman_details.spif_is_locked IsLocked , COALESCE((select result_value::int from spif_condition_basic_sales_result where spif_id = spif_header.spif_id AND employee_code = ( select employee_code from person where person_id = spif_salesman_details.person_id  )),0) ranking_data from spif_header join spif_salesman_details on spif_header.spif_id = spif_salesman_details.spif_header_id LEFT JOIN spif_favourite ON (spif_header.spif_id = spif_favourite.spif_id and spif_favourite.person_id = spif_salesman_details.person_id) LEFT JOIN spif_condition ON  spif_condition.spif_id=spif_header.spif_id where spif_header.spif_type= " + (int)Enum.SpifType.competition + andSpifFavourite + "and spif_condition.criteria_type="+(int)Enum.SPIFConditionCriteria.BasicSales+" and spif_salesman_details.person_id = " + CurrentProfile.LoginUser.person_id + " order by ID;";


            return DataManager.SQLExecute.QueryList<MyWalletCompetitions>(sqlQuery);
        }
    }

    public class AdvancedSearchFilters
    {
        /// <summary>
        /// The message-favourites flag drives the showFavourites argument of GetMessages and also
        /// feeds the total type.
        /// </summary>
        public bool MessagesFavouritesChosen { get; set; }
        /// <summary>
        /// The competition-favourites flag plays the same role for GetCompetitions.
        /// </summary>
        public bool CompetitionsFavouritesChosen { get; set; }
        /// <summary>
        /// The active flag is passed as showActive to both queries, so messages, competitions and
        /// the total type all follow it together.
        /// </summary>
        public bool ActiveChosen { get; set; }

        /// <summary>
        /// Maps the 2x2x2 toggle combination to a SpifTotalTypes value. The eight conditions are mutually
        /// exclusive and cover every case, so exactly one assignment runs and the undefined
        /// default is always overwritten. For example, Active on with only competition favourites
        /// on gives ACTIVE_ALL_SPIFS_FAVOURITE_COMPETITIONS.
        /// </summary>
        public static int FindSpifTotalType(AdvancedSearchFilters field)
        {
            int SpifTotalType = (int)Enum.SpifTotalTypes.undefined;

            if (field.ActiveChosen && !field.MessagesFavouritesChosen && !field.CompetitionsFavouritesChosen)
                SpifTotalType = (int)Enum.SpifTotalTypes.ACTIVE_ALL_SPIFS_ALL_COMPETITIONS;

            if (field.ActiveChosen && !field.MessagesFavouritesChosen && field.CompetitionsFavouritesChosen)
                SpifTotalType = (int)Enum.SpifTotalTypes.ACTIVE_ALL_SPIFS_FAVOURITE_COMPETITIONS;

            if (field.ActiveChosen && field.MessagesFavouritesChosen && !field.CompetitionsFavouritesChosen)
                SpifTotalType = (int)Enum.SpifTotalTypes.ACTIVE_FAVOURITE_SPIFS_ALL_COMPETITIONS;

            if (field.ActiveChosen && field.MessagesFavouritesChosen && field.CompetitionsFavouritesChosen)
                SpifTotalType = (int)Enum.SpifTotalTypes.ACTIVE_FAVOURITE_SPIFS_FAVOURITE_COMPETITIONS;

            if (!field.ActiveChosen && !field.MessagesFavouritesChosen && !field.CompetitionsFavouritesChosen)
                SpifTotalType = (int)Enum.SpifTotalTypes.CLOSED_ALL_SPIFS_ALL_COMPETITIONS;

            if (!field.ActiveChosen && !field.MessagesFavouritesChosen && field.CompetitionsFavouritesChosen)
                SpifTotalType = (int)Enum.SpifTotalTypes.CLOSED_ALL_SPIFS_FAVOURITE_COMPETITIONS;

            if (!field.ActiveChosen && field.MessagesFavouritesChosen && !field.CompetitionsFavouritesChosen)
                SpifTotalType = (int)Enum.SpifTotalTypes.CLOSED_FAVOURITE_SPIFS_ALL_COMPETITIONS;

            if (!field.ActiveChosen && field.MessagesFavouritesChosen && field.CompetitionsFavouritesChosen)
                SpifTotalType = (int)Enum.SpifTotalTypes.CLOSED_FAVOURITE_SPIFS_FAVOURITE_COMPETITIONS;

            return SpifTotalType;
        }
    }


}
