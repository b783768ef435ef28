/*
 * Reads SPIF headers, conditions and rewards from the database and assembles them into nested
 * objects. Filtered lookups build a PagingExtender whose filter nodes are passed to
 * SQLExecute.Select, while side lookups run formatted SQL through SQLExecute.Query.
 * GetSPIFConditions calls the sales or scorecard detail loader for each condition, and
 * GetSPIFRewards calls GetSPIFRewardScale for each reward, so one call fans out into many queries.
 * Every query opens its own SQLExecute in a using block. Most methods log exceptions through
 * ErrorHandler.ErrorLog and return null, but GETSPIFRewardVoucherHelper,
 * GetSPIFConditionValidationType and GetSPIFSalesConditionDetails have no catch and let exceptions
 * reach the caller.
 */
using Binarytree.Data;
using Binarytree.Data.Extenders;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Spif;
using SELMELIN.POCOs.Support;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Web;
using System.Web.Security;

namespace SELMELIN.Data
{
    public partial class SPIFundsManager
    {        
        /// <summary>
        /// Loads the one header matching both spif_id and company_id, then, for vendor-funded
        /// SPIFs, fills funding_vendor_description from a second query. Returns null both when no
        /// header matches and when either query throws.
        /// </summary>
        public SPIFHeader GetSPIFHeader(int spifID, int companyID)
        {
            // Both queries sit inside this try, so a failure in the vendor lookup discards the
            // header already loaded and the method returns null.
            try
            {
                // criteria:
                PagingExtender pgx = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List< Binarytree.Data.Extenders.FilterNode >()
                    {
                         new Binarytree.Data.Extenders.FilterNode( "", "", "", "" ) { key = "spif_id", mark = "equals", value = spifID.ToString() },
                         new Binarytree.Data.Extenders.FilterNode( "", "", "", "" ) { key = "company_id", mark = "equals", value = companyID.ToString() },
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                // Starting at null lets the vendor check below skip cleanly when Select finds
                // nothing.
                SPIFHeader h = null;

                using( SQLExecute sql =
                    new SQLExecute( ConnectionHelpers.GetConnectionInfo() ))
                {
                    // Select is called with true wherever its result is assigned to a single
                    // object, and with false wherever it is assigned to a list.
                    h = sql.Select<SPIFHeader>(
                        pgx, true );
                }

                /// if is funded by vendor, need to get funding_vendor_description:
                if( h != null && h.funded_by_vendor > 0 )
                {
                    // Builds the description as code and title joined by " - "; for example code
                    // "AB" and title "Audio" give "AB - Audio". The brand id is an integer, since
                    // it is compared with 0 above.
                    string sqlFundingDesc = string.Format( @"select (code || ' - ' || title ) as description
													from company_product_brand
													where brand_id = {0};", h.funded_by_vendor );

                    using( SQLExecute sql =
                        new SQLExecute( ConnectionHelpers.GetConnectionInfo() ))
                    {
                        // FirstOrDefault leaves the description null when no brand row has that
                        // id, instead of throwing.
                        h.funding_vendor_description = sql.Query<string>( sqlFundingDesc ).FirstOrDefault();
                    }
                }

                return (h);
            }
            catch( Exception e )
            {
                // The log context carries both ids so the failing header can be found.
                ErrorHandler.ErrorLog( e.Message, "Data:SPIFundsManager:GetSPIFHeader", "SpifID: " + spifID.ToString() + " | CompanyID:" + companyID.ToString() );
                return null;
            }
        }//

        /// <summary>
        /// Returns the condition settings used for vouchers. First() throws
        /// InvalidOperationException when the SPIF has no condition row for the company. With
        /// several rows only one is returned, and the query has no ORDER BY, so which one is not
        /// fixed.
        /// </summary>
        public SPIFVoucherHelper GETSPIFRewardVoucherHelper(int spifID, int companyID)
        {
            string sql = string.Format(@"SELECT condition_type, condition_validation_type, quantity_limit_from, quantity_limit_to, scope FROM spif_condition WHERE spif_id = {0} AND company_id={1};", spifID, companyID);
            using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                return execute.Query<SPIFVoucherHelper>(sql).First();
            }
        }

        /// <summary>
        /// Same lookup rules as the voucher helper above: no matching row throws, and several rows
        /// yield an unordered first. Exceptions are not caught here.
        /// </summary>
        public int GetSPIFConditionValidationType(int spifID, int companyID)
        {
            string sql = string.Format(@"SELECT condition_validation_type FROM spif_condition WHERE spif_id = {0} AND company_id={1};", spifID, companyID);
            using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                return execute.Query<int>(sql).First();
            }
        }

        /// <summary>
        /// Loads every condition of a SPIF and attaches per-condition details. pagedDetails only
        /// reaches the sales loader, where it cuts each item list to five entries. Any exception,
        /// including one thrown by a detail loader, makes the whole method return null.
        /// </summary>
        public List<SPIFCondition> GetSPIFConditions(int spifID, int companyID, bool pagedDetails = false)
        {
            try
            {
                // criteria:
                PagingExtender pgx = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List< Binarytree.Data.Extenders.FilterNode >()
                    {
                         new Binarytree.Data.Extenders.FilterNode( "", "", "", "" ) { key = "spif_id", mark = "equals", value = spifID.ToString() },
                         new Binarytree.Data.Extenders.FilterNode( "", "", "", "" ) { key = "company_id", mark = "equals", value = companyID.ToString() },
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                // This empty list is replaced by the Select result, so it does not guarantee a
                // non-null return value.
                List<SPIFCondition> conditions = new List<SPIFCondition>();

                using( SQLExecute sql =
                    new SQLExecute( ConnectionHelpers.GetConnectionInfo() ))
                {
                    conditions = sql.Select<SPIFCondition>(
                        pgx, false );
                }

                /// check on details:
                if( conditions != null && conditions.Count > 0 )
                {
                    // Each condition triggers its own detail queries, so ten conditions mean at
                    // least ten more round trips.
                    conditions
                        .ForEach( c =>
                        {
                            // Conditions whose criteria_type is neither BasicSales nor Scorecard
                            // are returned with both parameter objects left unset.
                            switch( c.criteria_type )
                            {
                                case (int)Enums.SPIFConditionCriteria.BasicSales:
                                    // The sales loader has no try/catch, so a failure there goes
                                    // up to this method's catch and the result becomes null.
                                    c.SalesCriteriaParams =
                                        this.GetSPIFSalesConditionDetails( spifID, c.spif_condition_id, companyID, pagedDetails );
                                    break;
                                case (int)Enums.SPIFConditionCriteria.Scorecard:
                                    // The scorecard loader catches its own errors, so a failure
                                    // there only leaves ScorecardCriteriaParams null for that
                                    // condition.
                                    c.ScorecardCriteriaParams =
                                        this.GetSPIFScorecardConditionDetails( spifID, c.spif_condition_id, companyID );
                                    break;
                            }
                        } );
                }

                return (conditions);
            }
            catch( Exception e )
            {
                // The context string lists the SPIF and company ids of the failed condition load.
                ErrorHandler.ErrorLog( e.Message, "Data:SPIFundsManager:GetSPIFHeader", "SpifID: " + spifID.ToString() + " | CompanyID:" + companyID.ToString() );
                return null;
            }
        }//

        /// <summary>
        /// Loads the sales details row by spif_condition_id alone, then uses companyID and
        /// conditionID to load item rows and sorts them into six lists by type and exclusion flag.
        /// It then attaches related level selections and, when exclusion-definition items exist,
        /// the highest exclusion level and allowed percentage. The details row is used without a
        /// null check.
        /// </summary>
        public SalesConditionDetails GetSPIFSalesConditionDetails(int spifID, int conditionID, int companyID, bool pagedDetails = false)
        {
            // Filled by the single-object Select below.
            SalesConditionDetails d = null;

            // criteria:
            PagingExtender pgx = new PagingExtender()
            {
                totalPages = 1,
                totalRows = 1,
                pageIndex = 0,
                pageSize = 10,
                filter = new List< Binarytree.Data.Extenders.FilterNode >()
                {
                     new Binarytree.Data.Extenders.FilterNode( "", "", "", "" ) { key = "spif_condition_id", mark = "equals", value = conditionID.ToString() }
                },
                sort = new List<SortNode>(),
                quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
            };

            using( SQLExecute sql =
                new SQLExecute( ConnectionHelpers.GetConnectionInfo() ))
            {
                d = sql.Select<SalesConditionDetails>(
                    pgx, true );
            }

            /// conditions for condition items:
            List<ConditionItemDTO> iconditionItems = new List<ConditionItemDTO>();   // all!

            List<ConditionItemDTO>
                dtoSelectedItems = new List<ConditionItemDTO>(),            // items INCLUDED in PRODUCT selection (only item_db_id + type):
                dtoExcludedItems = new List<ConditionItemDTO>(),            // items EXCLUDED from PRODUCT selection (only item_db_id + type):
                dtoSelectedExclusionLevels = new List<ConditionItemDTO>(),  // item selections set as EXCLUSION DEFINITION (type + item id + inlcusion + lvl + allowed amount)
                dtoExcludedExclusionLevels = new List<ConditionItemDTO>(),  // item selections set as EXCLUSION DEFINITION (type + item id + ! inclusion + lvl + allowed amount)
                dtoSelectedBundleItems = new List<ConditionItemDTO>(),      // BUNDLES included in PRODUCT selection (only item_db_id + type):
                dtoExcludedBundleItems = new List<ConditionItemDTO>();      // BUNDLES EXCLUDED from PRODUCT selection (only item_db_id + type):

            // Loads every item row of the condition in one query; the six lists are split out in
            // memory afterwards.
            string sqlConditionItems =
                string.Format( @"select * from spif_condition_items_details where company_id = {0} AND condition_id = {1}", companyID.ToString(), conditionID.ToString() );

            using( SQLExecute execute = 
                new SQLExecute( ConnectionHelpers.GetConnectionInfo() ))
            {
                iconditionItems = execute.Query<ConditionItemDTO>( sqlConditionItems );
            }

            // Each list is one pass over all rows with a type and is_excluded pair. Rows with any
            // other type or flag value land in none of the six lists and are dropped.
            dtoSelectedItems =
                iconditionItems.FindAll( x => x.type == (int)Enums.ConditionItemType.Item && x.is_excluded == (int)SPIFConditionItemExclusionEnum.NONE ).ToList();

            dtoExcludedItems =
                iconditionItems.FindAll( x => x.type == (int)Enums.ConditionItemType.Item && x.is_excluded == (int)SPIFConditionItemExclusionEnum.EXCLUDED ).ToList();

            dtoSelectedExclusionLevels =
                iconditionItems.FindAll( x => x.type == (int)Enums.ConditionItemType.ExcludeItem && x.is_excluded == (int)SPIFConditionItemExclusionEnum.NONE ).ToList();

            dtoExcludedExclusionLevels =
                iconditionItems.FindAll( x => x.type == (int)Enums.ConditionItemType.ExcludeItem && x.is_excluded == (int)SPIFConditionItemExclusionEnum.EXCLUDED ).ToList();

            dtoSelectedBundleItems =
                iconditionItems.FindAll( x => x.type == (int)Enums.ConditionItemType.BundleItem && x.is_excluded == (int)SPIFConditionItemExclusionEnum.NONE ).ToList();

            dtoExcludedBundleItems =
                iconditionItems.FindAll( x => x.type == (int)Enums.ConditionItemType.BundleItem && x.is_excluded == (int)SPIFConditionItemExclusionEnum.EXCLUDED ).ToList();

            // With pagedDetails each list keeps only its first five rows; for example 12 included
            // items give 5 in includedItems. This shortened list also feeds the maximum
            // calculation further down.
            if( pagedDetails )
            {
                // Take on a shorter list keeps what exists, so three rows stay three.
                d.includedItems = dtoSelectedItems.Take( 5 ).ToList();
                d.excludedItems = dtoExcludedItems.Take( 5 ).ToList();
                d.exclude_sales_includedItems = dtoSelectedExclusionLevels.Take( 5 ).ToList();
                d.exclude_sales_excludedItems = dtoExcludedExclusionLevels.Take( 5 ).ToList();
                d.bundle_includedItems = dtoSelectedBundleItems.Take( 5 ).ToList();
                d.bundle_excludedItems = dtoExcludedBundleItems.Take( 5 ).ToList();
            }
            else
            {
                /// pass the full set:
                d.includedItems = dtoSelectedItems;
                // These are the same list instances built above, with no copy made.
                d.excludedItems = dtoExcludedItems;
                d.exclude_sales_includedItems = dtoSelectedExclusionLevels;
                d.exclude_sales_excludedItems = dtoExcludedExclusionLevels;
                d.bundle_includedItems = dtoSelectedBundleItems;
                d.bundle_excludedItems = dtoExcludedBundleItems;
            }

            /// check levels:
            List<Generic_ListItem> levels = this.GetSPIFConditionRelatedSelections( conditionID, spifID, companyID );

            // A null result becomes an empty list so callers can always enumerate
            // basicSalesSelections.
            if( levels == null )
            {
                d.basicSalesSelections = new List<ConditionItemDTO>();
            }
            else 
            {
                // Each selection is mapped with its id, description and custom_int_id, plus the
                // current conditionID, into the same DTO type as the items.
                d.basicSalesSelections =
                    levels
                        .Select( s => new ConditionItemDTO( s.id, s.description, s.custom_int_id, conditionID ) )
                        .ToList();
            }

            /// only if any - needed for EDIT!!!
            /// checking on exclusion level Definitions:
            if( d.exclude_sales_includedItems.Count() > 0 )
            {
                /// what's the MAX exclusion level picked:
                d.excludedExclusionLevel =
                    d.exclude_sales_includedItems
                        .Select( z => z.level_of_exclusion )
                        .Max();

                /// check also which is MAX percentage - sales inside the levels exclusion:
                d.excludedAllowedPct =
                    d.exclude_sales_includedItems
                        .Select( z => z.allowed_pct )
                        .Max();
            }

            // excludedExclusionLevel and excludedAllowedPct above are separate maxima. For rows
            // with (level 1, 10%) and (level 3, 5%) they give level 3 and 10%, which come from
            // different rows. When no exclusion-definition rows exist, both fields keep whatever
            // the details row held.
            return ( d );
        }

        /// <summary>
        /// Loads the scorecard details row matching condition, SPIF and company, and adds the
        /// fiscal period description when a period is selected.
        /// </summary>
        public ScorecardConditionDetails GetSPIFScorecardConditionDetails(int spifID, int conditionID, int companyID)
        {
            try
            {
                // When no row matches, d stays null, the next dereference throws, and the catch
                // returns null after logging.
                ScorecardConditionDetails d = null;

                // criteria:
                PagingExtender pgx = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List< Binarytree.Data.Extenders.FilterNode >()
                    {
                         new Binarytree.Data.Extenders.FilterNode( "", "", "", "" ) { key = "spif_condition_id", mark = "equals", value = conditionID.ToString() },
                         new Binarytree.Data.Extenders.FilterNode( "", "", "", "" ) { key = "spif_id", mark = "equals", value = spifID.ToString() },
                         new Binarytree.Data.Extenders.FilterNode( "", "", "", "" ) { key = "company_id", mark = "equals", value = companyID.ToString() }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                using( SQLExecute sql =
                    new SQLExecute( ConnectionHelpers.GetConnectionInfo() ))
                {
                    d = sql.Select<ScorecardConditionDetails>(
                        pgx, true );
                }

                /// build the rest of the stuff:
                if( d.selected_period_id > 0 )
                {
                    // Runs only for a positive period id, so 0 or a negative id means no period
                    // and skips this lookup.
                    string sqlPeriodDescription = string.Format( @"select description from company_fiscal_periods where period_id = {0};", d.selected_period_id );

                    /// bring the description of the period as well:
                    using( SQLExecute execute = 
                        new SQLExecute( ConnectionHelpers.GetConnectionInfo() ))
                    {
                        // FirstOrDefault gives a null description when the period id has no row.
                        d.selectedPeriodDescription= execute.Query<string>( sqlPeriodDescription ).FirstOrDefault();
                    }
                }

                // Returns the details, including the period description when one was found.
                return ( d );
            }
            catch( Exception e )
            {
                // Logs all three ids so the failing scorecard condition can be found.
                ErrorHandler.ErrorLog( e.Message, "Data:SPIFundsManager:GetSPIFScorecardConditionDetails", "SpifID: " + spifID.ToString() + " | ConditionID:" + conditionID.ToString() + " | CompanyID:" + companyID.ToString() );
                return null;
            }
        }

        /// <summary>
        /// Loads every reward of a SPIF and attaches its ordered scale steps, so there is one extra
        /// query per reward.
        /// </summary>
        public List<SPIFReward> GetSPIFRewards(int spifID, int companyID)
        {
            try
            {
                // criteria:
                PagingExtender pgx = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List< Binarytree.Data.Extenders.FilterNode >()
                    {
                         new Binarytree.Data.Extenders.FilterNode( "", "", "", "" ) { key = "spif_id", mark = "equals", value = spifID.ToString() },
                         new Binarytree.Data.Extenders.FilterNode( "", "", "", "" ) { key = "company_id", mark = "equals", value = companyID.ToString() },
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                // Stays null if Select returns nothing, and the per-reward loop is then skipped.
                List<SPIFReward> rewards = null;

                using( SQLExecute sql =
                    new SQLExecute( ConnectionHelpers.GetConnectionInfo() ))
                {
                    rewards = sql.Select<SPIFReward>(
                        pgx, false );
                }

                if( rewards != null && rewards.Count > 0 )
                {
                    rewards.ForEach( r => 
                    {
                        // GetSPIFRewardScale catches its own errors, so a failed lookup leaves
                        // ScaleSteps null for that reward only and the other rewards are still
                        // returned.
                        r.ScaleSteps = this.GetSPIFRewardScale( r.spif_reward_id, companyID );
                    } );
                }

                // Returns the rewards with their scale steps attached.
                return (rewards);
            }
            catch( Exception e )
            {
                // Logs the SPIF and company ids when the reward list cannot be loaded.
                ErrorHandler.ErrorLog( e.Message, "Data:SPIFundsManager:GetSPIFRewards", "SpifID: " + spifID.ToString() + " | CompanyID:" + companyID.ToString() );
                return null;
            }
        }

        /// <summary>
        /// Returns the scale steps of one reward, sorted by step_id ascending; this is the only
        /// query in the file with a sort.
        /// </summary>
        public List<SPIFRewardScale> GetSPIFRewardScale(int rewardID, int companyID )
        {
            try
            {
                // criteria:
                PagingExtender pgx = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List< Binarytree.Data.Extenders.FilterNode >()
                    {
                         new Binarytree.Data.Extenders.FilterNode( "", "", "", "" ) { key = "spif_reward_id", mark = "equals", value = rewardID.ToString() },
                         new Binarytree.Data.Extenders.FilterNode( "", "", "", "" ) { key = "company_id", mark = "equals", value = companyID.ToString() },
                    },
                    sort = new List<SortNode>() { new SortNode( "step_id", Binarytree.Data.Enums.dbSortDirection.Ascending ) },
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                using( SQLExecute sql =
                    new SQLExecute( ConnectionHelpers.GetConnectionInfo() ))
                {
                    // Returning inside the using still disposes the connection once Select has
                    // produced its result.
                    return sql.Select<SPIFRewardScale>(
                        pgx, false );
                }
            }
            catch( Exception e )
            {
                // On failure the reward and company ids are logged and null is returned.
                ErrorHandler.ErrorLog( e.Message, "Data:SPIFundsManager:GetSPIFRewardScale", "RewardID: " + rewardID.ToString() + " | CompanyID:" + companyID.ToString() );
                return null;
            }
        }

        /// <summary>
        /// Finds SPIFs across all companies, with no company filter, whose status is Published or
        /// PendingFinalization and whose finalize_date is before the start of the current local
        /// day.
        /// </summary>
        public List<SPIFHeader> GetSPIFsClosingToday()
        {
            try
            {
                // criteria:
                PagingExtender pgx = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter =
                        new List< Binarytree.Data.Extenders.FilterNode >()
                        {
                             new Binarytree.Data.Extenders.FilterNode( "", "", "", "" ) {
                                 // The "in" filter takes the two status codes as one
                                 // comma-separated string.
                                 key = "status", 
                                 mark = "in", 
                                 value = string.Format(
                                         "{0},{1}",
                                         ( (int)Enums.SPIFStatusDescr.Published ).ToString(),
                                         ( (int)Enums.SPIFStatusDescr.PendingFinalization ).ToString()
                                     ) },
                             new Binarytree.Data.Extenders.FilterNode( "", "", "", "" ) { key = "finalize_date", mark = "<", value = DateTime.Now.Date.ToString( "o" ) }
                        },
                    sort = new List<SortNode>(),
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                // The date filter is a round-trip ("o") string of local midnight; for example, a
                // run at 15:00 uses 00:00 of that same day as the cutoff. Because the mark is "<",
                // a finalize_date exactly at that midnight is not included.
                using( SQLExecute sql =
                    new SQLExecute( ConnectionHelpers.GetConnectionInfo() ))
                {
                    // Returns the matching headers as a list.
                    return sql.Select<SPIFHeader>(
                        pgx, false );
                }
            }
            catch( Exception e )
            {
                // The logged date is one day before the cutoff used in the filter above.
                ErrorHandler.ErrorLog( e.Message, "Data:SPIFundsManager:GetSPIFsClosingToday", "DateFilter: " + DateTime.Now.AddDays( -1 ).Date.ToString( "o" ) );
                return null;
            }
        }//
    }
}
