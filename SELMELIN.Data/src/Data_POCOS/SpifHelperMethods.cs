/*
 * Keeps a signed-in user's SPIF favourites and wallet totals in step, and every query is scoped to
 * the current login's person_id. EditFavourites updates the spif_favourite row for a SPIF, or
 * inserts one if none exists. CalculateTotalAfterEditingFavourites loads all of that person's
 * SPIFTotal rows, adjusts them through ChangeLockedRewards or ChangeTrendRewards, and writes them
 * back with UpSert. Both adjusters use the same per-row filter, built from the text of the
 * SpifTotalTypes enum name. The database methods log the exception message and return false or an
 * empty SPIFTotal instead of throwing.
 */
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Dapper;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs.Spif;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace SELMELIN.Data.Data_POCOS
{
    public class SpifHelperMethods
    {
        /// <summary>
        /// Returns true once the row is updated or inserted, and false after logging if anything
        /// throws. AddToFavourites is written as 't' or 'f' on update and as the bool is_favourite
        /// on insert.
        /// </summary>
        public static bool EditFavourites(SPIFFavourite spifFavourite, bool AddToFavourites)
        {
            try
            {
                dynamic CheckSpifHasFavouriteRow = new ExpandoObject();
                using (var context = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The result is held as dynamic, so Count is looked up at run time on whatever
                    // collection Query returns. Because of limit 1 it is at most 1, and 1 selects
                    // the update branch.
                    CheckSpifHasFavouriteRow = context.Query<SPIFFavourite>($@"select * from spif_favourite where spif_id = {spifFavourite.spif_id} and person_id = {CurrentProfile.LoginUser.person_id} limit 1");
                    if (CheckSpifHasFavouriteRow != null && CheckSpifHasFavouriteRow.Count > 0)
                    {
                        string is_favourite = "f";
                        if (AddToFavourites)
                        {
                            is_favourite = "t";
                        }
                        // Only last_date and is_favourite change, so create_date keeps the value
                        // written at insert. The "o" format gives round-trip ISO 8601 text, and
                        // since DateTime.Now is Local it includes the UTC offset.
                        context.NonQuery($@"update spif_favourite set last_date='{DateTime.Now.ToString("o")}', is_favourite='{is_favourite}' where spif_id = {spifFavourite.spif_id} and person_id = {CurrentProfile.LoginUser.person_id}");
                    }
                    else
                    {
                        // When no row exists, the caller's object is filled in and inserted, so it
                        // returns to the caller with these fields set. last_date copies
                        // create_date instead of reading the clock again, so both hold the same
                        // instant.
                        spifFavourite.is_favourite = AddToFavourites;
                        spifFavourite.person_id = CurrentProfile.LoginUser.person_id;
                        spifFavourite.create_date = DateTime.Now;
                        spifFavourite.last_date = spifFavourite.create_date;
                        context.Insert(spifFavourite);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SpifHelperMethods:EditFavourites", "");
                return false;
            }
        }

        /// <summary>
        /// Returns the current person's total for one total type. A missing row and any exception
        /// both give a new empty SPIFTotal, so callers never receive null.
        /// </summary>
        public static SPIFTotal GetTotal(int spifTotalType)
        {
            try
            {
                SPIFTotal response = null;

                using (var context = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    response = context.Select<SPIFTotal>(new QueryExtender()
                    {
                        Where = $@" person_id = {CurrentProfile.LoginUser.person_id} and spif_total_type = {spifTotalType}"
                    }, true);
                }
                if (response == null)
                {
                    return new SPIFTotal();
                }
                else
                {
                    return response;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SpifHelperMethods:GetTotal", "");
                return new SPIFTotal();
            }
        }

        /// <summary>
        /// Routes simple SPIFs to total types whose enum name contains FAVOURITE_SPIFS and
        /// competitions to those containing FAVOURITE_COMPETITIONS. Any other spif_type goes
        /// nowhere. An int with no matching enum member formats as its digits, so it matches
        /// neither substring and gives false.
        /// </summary>
        public static bool WalletItemShouldBeAdded(int spif_total_type, int spif_type)
        {
            POCOs.Enums.SpifTotalTypes SpifTotalType = (POCOs.Enums.SpifTotalTypes)spif_total_type;
            if (spif_type == (int)POCOs.Enums.SpifType.simple)
            {
                return SpifTotalType.ToString().Contains("FAVOURITE_SPIFS");
            }
            else if (spif_type == (int)POCOs.Enums.SpifType.competition)
            {
                return SpifTotalType.ToString().Contains("FAVOURITE_COMPETITIONS");
            }
            return false;
        }

        /// <summary>
        /// A row is eligible only if it is not the ALL_ALL_SPIFS_ALL_COMPETITIONS total and the
        /// SPIF's is_active equals whether the row's type name contains ACTIVE. So an active SPIF
        /// reaches only ACTIVE-named rows, and an inactive one only the rest.
        /// </summary>
        public static bool WalletItemShouldBeChanged(SPIFFavourite spif_details, SPIFTotal item)
        {
            return ((item.spif_total_type != (int)POCOs.Enums.SpifTotalTypes.ALL_ALL_SPIFS_ALL_COMPETITIONS) && (spif_details.is_active == CheckIfSpifTotalTypeIsActive(item.spif_total_type)));
        }

        /// <summary>
        /// This is a case-sensitive substring test, so a name with ACTIVE anywhere in it counts.
        /// </summary>
        public static bool CheckIfSpifTotalTypeIsActive(int spif_total_type)
        {
            POCOs.Enums.SpifTotalTypes SpifTotalType = (POCOs.Enums.SpifTotalTypes)spif_total_type;
            return SpifTotalType.ToString().Contains("ACTIVE");
        }

        /// <summary>
        /// Changes the list's items in place and returns the same list. For each eligible row, the
        /// counter matching reward_type rises by reward_value when is_favourite is true and falls
        /// by it otherwise. For example, a money reward of 50 moves total_locked_money from 100 to
        /// 150, and unfavouriting moves it back to 100. Rows that fail either filter, and reward
        /// types other than these four, stay unchanged.
        /// </summary>
        public static List<SPIFTotal> ChangeLockedRewards(List<SPIFTotal> wallet_total, SPIFFavourite spif_details, bool is_favourite)
        {
            foreach (var item in wallet_total)
            {
                if (WalletItemShouldBeChanged(spif_details, item))
                {
                    if (spif_details.reward_type == (int)POCOs.Enums.SPIFRewardType.money && WalletItemShouldBeAdded(item.spif_total_type, spif_details.spif_type))
                    {
                        if (is_favourite)
                        {
                            item.total_locked_money = item.total_locked_money + spif_details.reward_value;
                        }
                        else if (!is_favourite)
                        {
                            item.total_locked_money = item.total_locked_money - spif_details.reward_value;
                        }
                    }
                    if (spif_details.reward_type == (int)POCOs.Enums.SPIFRewardType.tickets && WalletItemShouldBeAdded(item.spif_total_type, spif_details.spif_type))
                    {
                        if (is_favourite)
                        {
                            // Ticket, point and award counters are whole numbers, so reward_value
                            // goes through Convert.ToInt32. A fractional numeric value is rounded
                            // to nearest with halves to even rather than truncated: 2.5 gives 2
                            // and 3.5 gives 4.
                            item.total_locked_tickets = item.total_locked_tickets + Convert.ToInt32(spif_details.reward_value);
                        }
                        else if (!is_favourite)
                        {
                            item.total_locked_tickets = item.total_locked_tickets - Convert.ToInt32(spif_details.reward_value);
                        }
                    }
                    if (spif_details.reward_type == (int)POCOs.Enums.SPIFRewardType.points && WalletItemShouldBeAdded(item.spif_total_type, spif_details.spif_type))
                    {
                        if (is_favourite)
                        {
                            item.total_locked_points = item.total_locked_points + Convert.ToInt32(spif_details.reward_value);
                        }
                        else if (!is_favourite)
                        {
                            item.total_locked_points = item.total_locked_points - Convert.ToInt32(spif_details.reward_value);
                        }
                    }
                    if (spif_details.reward_type == (int)POCOs.Enums.SPIFRewardType.awards && WalletItemShouldBeAdded(item.spif_total_type, spif_details.spif_type))
                    {
                        if (is_favourite)
                        {
                            item.total_locked_awards = item.total_locked_awards + Convert.ToInt32(spif_details.reward_value);
                        }
                        else if (!is_favourite)
                        {
                            item.total_locked_awards = item.total_locked_awards - Convert.ToInt32(spif_details.reward_value);
                        }
                    }
                }
            }
            return wallet_total;
        }
        /// <summary>
        /// Works like ChangeLockedRewards but on the trend totals. Reward type 20 is added to
        /// total_trend_tickets.
        /// </summary>
        public static List<SPIFTotal> ChangeTrendRewards(List<SPIFTotal> wallet_total, SPIFFavourite spif_details, bool is_favourite)
        {
            foreach (var item in wallet_total)
            {
                if (WalletItemShouldBeChanged(spif_details, item))
                {
                    if (spif_details.reward_type == (int)POCOs.Enums.SPIFRewardType.money && WalletItemShouldBeAdded(item.spif_total_type, spif_details.spif_type))
                    {
                        if (is_favourite)
                        {
                            // Money takes reward_value as it is, without the Convert.ToInt32 used
                            // for the three count fields below.
                            item.total_trend_money = item.total_trend_money + spif_details.reward_value;
                        }
                        else if (!is_favourite)
                        {
                            item.total_trend_money = item.total_trend_money - spif_details.reward_value;
                        }
                    }
                    if (spif_details.reward_type == (int)POCOs.Enums.SPIFRewardType.tickets && WalletItemShouldBeAdded(item.spif_total_type, spif_details.spif_type))
                    {
                        if (is_favourite)
                        {
                            item.total_trend_tickets = item.total_trend_tickets + Convert.ToInt32(spif_details.reward_value);
                        }
                        else if (!is_favourite)
                        {
                            item.total_trend_tickets = item.total_trend_tickets - Convert.ToInt32(spif_details.reward_value);
                        }
                    }
                    if (spif_details.reward_type == (int)POCOs.Enums.SPIFRewardType.points && WalletItemShouldBeAdded(item.spif_total_type, spif_details.spif_type))
                    {
                        if (is_favourite)
                        {
                            item.total_trend_points = item.total_trend_points + Convert.ToInt32(spif_details.reward_value);
                        }
                        else if (!is_favourite)
                        {
                            item.total_trend_points = item.total_trend_points - Convert.ToInt32(spif_details.reward_value);
                        }
                    }
                    if (spif_details.reward_type == (int)POCOs.Enums.SPIFRewardType.awards && WalletItemShouldBeAdded(item.spif_total_type, spif_details.spif_type))
                    {
                        if (is_favourite)
                        {
                            item.total_trend_awards = item.total_trend_awards + Convert.ToInt32(spif_details.reward_value);
                        }
                        else if (!is_favourite)
                        {
                            item.total_trend_awards = item.total_trend_awards - Convert.ToInt32(spif_details.reward_value);
                        }
                    }
                }
            }
            return wallet_total;
        }

        /// <summary>
        /// Loads every SPIFTotal row of the current person and applies this SPIF's reward: to the
        /// locked counters if spif_is_locked is set, otherwise to the trend counters. It then
        /// writes the whole list back on the same connection. If Select yields null, the foreach in
        /// the adjusters throws and this method returns false after logging.
        /// </summary>
        public static bool CalculateTotalAfterEditingFavourites(SPIFFavourite spifDetails, bool isFavourite)
        {
            try
            {
                List<SPIFTotal> wallet_total = null;
                using (var context = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    wallet_total = context.Select<SPIFTotal>(new QueryExtender()
                    {
                        Where = $@" person_id = {CurrentProfile.LoginUser.person_id}"
                    });
                    if (spifDetails.spif_is_locked)
                    {
                        wallet_total = ChangeLockedRewards(wallet_total, spifDetails, isFavourite);
                    }
                    else
                    {
                        wallet_total = ChangeTrendRewards(wallet_total, spifDetails, isFavourite);

                    }
                    // Every loaded row is passed to UpSert, whether or not it changed.
                    wallet_total = context.UpSert<SPIFTotal>(wallet_total);
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SpifHelperMethods:CalculateTotalAfterEditingFavourites", "");
                return false;
            }
        }
    }
}
