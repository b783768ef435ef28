/*
 * Reads and writes incentive headers in spf_spif_header. SaveSpifTransaction saves a whole
 * incentive view model in the order header, then targets, then rewards. The header goes first
 * because the target rows and new rewards are keyed by the header id it produces. UpdateSpifStatus
 * is the lighter path: it changes only the status and last-change audit fields of a stored header.
 * Delete is soft and flags is_deleted.
 */
using System;
using System.Linq;
using BTInfra.Data.Dapper;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs.SpifNew;

namespace SELMELIN.Data.Repositories.SPIFNew
{
    /// <summary>
    /// Repository for incentive headers. Saving a header also rewrites its targets and upserts its
    /// rewards, so it owns a target and a reward repository built on its own context, inside its
    /// transaction.
    /// </summary>
    public class SPIFHeaderRepository : DapperRepository<SPFHeader>, ISPIFHeaderRepository
    {
        /// <summary>
        /// Used only by SaveSpifTransaction, through DeleteAllSpifTargets and insertSpifTargets.
        /// </summary>
        private SPIFTargetRepository spifTargetRepository { get; set; }
        /// <summary>
        /// Used only by SaveSpifTransaction, to insert or update each reward.
        /// </summary>
        private SPIFRewardRepository spifRewardRepository { get; set; }
        /// <summary>
        /// this.context can be used here because the base constructor has already built it from the
        /// connection string. Both children get key column "id", whatever keyColumn this repository
        /// was given.
        /// </summary>
        public SPIFHeaderRepository(string connstr, string providerName, string keyColumn) :base(connstr, providerName, keyColumn) {
            this.spifTargetRepository = new SPIFTargetRepository(this.context, "id");
            this.spifRewardRepository = new SPIFRewardRepository(this.context, "id");
        }
        /// <summary>
        /// The children receive ctx itself, so all three repositories issue commands on the one
        /// connection that ctx holds.
        /// </summary>
        public SPIFHeaderRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) {
            this.spifTargetRepository = new SPIFTargetRepository(ctx, "id");
            this.spifRewardRepository = new SPIFRewardRepository(ctx, "id");
        }

        public override string selectSql {
            get {
                // Soft-deleted headers are included unless {where} filters on is_deleted.
                return @"SELECT 
                        	id
	                        ,title 
	                        ,code
	                        ,description
	                        ,spf_spif_type_id
	                        ,spf_spif_group_id
	                        ,spf_spif_category_id
	                        ,spf_spif_family_id
	                        ,spf_spif_scope_id
                            ,spf_target_type_id
	                        ,is_active
	                        ,start_date
	                        ,end_date
                            ,frontend_visible_end_date
	                        ,finalize_date
	                        ,status
	                        ,comment
	                        ,create_user
	                        ,last_user
	                        ,create_date
	                        ,last_update
	                        ,company_id
	                        ,is_deleted
                        FROM spf_spif_header {where} {orderby}";
            }
        }

        public override string countSql {
            get {
                // Counts headers under the same {where} filter as the select, without ordering.
                return @"SELECT count(id) FROM spf_spif_header {where} ";
            }
        }

        public override string insertSql {
            get {
                // id is omitted so the database generates it. SaveSpifTransaction takes the new id
                // from the row that RETURNING sends back.
                return @"INSERT INTO spf_spif_header(
	                        title 
	                        ,code
	                        ,description
	                        ,spf_spif_type_id
	                        ,spf_spif_group_id
	                        ,spf_spif_category_id
	                        ,spf_spif_family_id
	                        ,spf_spif_scope_id
                            ,spf_target_type_id
	                        ,is_active
	                        ,start_date
	                        ,end_date
                            ,frontend_visible_end_date
	                        ,finalize_date
	                        ,status
	                        ,comment
	                        ,create_user
	                        ,last_user
	                        ,create_date
	                        ,last_update
	                        ,company_id
	                        ,is_deleted
                        )
                       VALUES (
	                            :title 
	                            ,:code
	                            ,:description
	                            ,:spf_spif_type_id
	                            ,:spf_spif_group_id
	                            ,:spf_spif_category_id
	                            ,:spf_spif_family_id
	                            ,:spf_spif_scope_id
                                ,:spf_target_type_id
	                            ,:is_active
	                            ,:start_date
	                            ,:end_date
                                ,:frontend_visible_end_date
	                            ,:finalize_date
	                            ,:status
	                            ,:comment
	                            ,:create_user
	                            ,:last_user
	                            ,:create_date
	                            ,:last_update
	                            ,:company_id
	                            ,:is_deleted
                        )
                       RETURNING
                                id 
	                            ,title 
	                            ,code
	                            ,description
	                            ,spf_spif_type_id
	                            ,spf_spif_group_id
	                            ,spf_spif_category_id
	                            ,spf_spif_family_id
	                            ,spf_spif_scope_id
                                ,spf_target_type_id
	                            ,is_active
	                            ,start_date
	                            ,end_date
                                ,frontend_visible_end_date
	                            ,finalize_date
	                            ,status
	                            ,comment
	                            ,create_user
	                            ,last_user
	                            ,create_date
	                            ,last_update
	                            ,company_id
	                            ,is_deleted
                            ";
            }
        }

        public override string updateSql {
            get {
                // Writes every column from the object, including create_user, create_date and
                // company_id. Callers must therefore hold the stored values for any field they do
                // not mean to change. UpdateSpifStatus does this by loading the header with Find
                // first.
                return @"UPDATE spf_spif_header
							SET 
	                                title= :title
	                                ,code= :code
	                                ,description= :description
	                                ,spf_spif_type_id= :spf_spif_type_id
	                                ,spf_spif_group_id= :spf_spif_group_id
	                                ,spf_spif_category_id= :spf_spif_category_id
	                                ,spf_spif_family_id= :spf_spif_family_id
	                                ,spf_spif_scope_id= :spf_spif_scope_id
                                    ,spf_target_type_id= :spf_target_type_id
	                                ,is_active= :is_active
	                                ,start_date= :start_date
	                                ,end_date= :end_date
                                    ,frontend_visible_end_date= :frontend_visible_end_date
	                                ,finalize_date= :finalize_date
	                                ,status= :status
	                                ,comment= :comment
	                                ,create_user= :create_user
	                                ,last_user= :last_user
	                                ,create_date= :create_date
	                                ,last_update= :last_update
	                                ,company_id= :company_id
	                                ,is_deleted= :is_deleted
							WHERE 
                                id = :id
							    RETURNING 
                                     	id
	                                    ,title 
	                                    ,code
	                                    ,description
	                                    ,spf_spif_type_id
	                                    ,spf_spif_group_id
	                                    ,spf_spif_category_id
	                                    ,spf_spif_family_id
	                                    ,spf_spif_scope_id
                                        ,spf_target_type_id
	                                    ,is_active
	                                    ,start_date
	                                    ,end_date
                                        ,frontend_visible_end_date
	                                    ,finalize_date
	                                    ,status
	                                    ,comment
	                                    ,create_user
	                                    ,last_user
	                                    ,create_date
	                                    ,last_update
	                                    ,company_id
	                                    ,is_deleted
                                                    ";
            }
        }

        public override string deleteSql {
            get {
                // Soft delete: only is_deleted changes, so targets and rewards that point at this
                // header keep a valid id.
                return @"
                    UPDATE spf_spif_header SET is_deleted = true WHERE id = :id
                ";
            }
        }

        /// <summary>
        /// Saves the header, targets and rewards in one transaction and returns spifDTO with
        /// BasicInfo replaced by the saved header. keepDbConnectionOpen decides whether the
        /// connection is closed when the method exits, whether it succeeds or fails.
        /// </summary>
        public SELMELIN.Data.Data_POCOS.SpifNew.SpifVM SaveSpifTransaction(SELMELIN.Data.Data_POCOS.SpifNew.SpifVM spifDTO, int person_id,int company_id, bool keepDbConnectionOpen = false)
        {
            // BeginTransaction needs an open connection, so this call must come first.
            this.EnsureOpenConnection();

            using (var txn = context.conn.BeginTransaction())
            {
                try
                {
                    var spif = spifDTO.BasicInfo;
                    // An id of 0 marks a new header. Both the creation and the last-change audit
                    // fields are stamped with person_id and the current time, and Insert's
                    // returned row supplies the generated id.
                    if (spif.id == 0)
                    {
                        spif.create_user = person_id;
                        spif.create_date = DateTime.Now;
                        spif.last_user = person_id;
                        spif.last_update = DateTime.Now;
                        spif.company_id = company_id;
                        spif = Insert(spif);
                    }
                    else
                    {
                        // For an existing header only company_id and the last-change fields are
                        // stamped. create_user and create_date go to updateSql exactly as they
                        // arrived in the DTO.
                        spif.company_id = company_id;
                        spif.last_user = person_id;
                        spif.last_update = DateTime.Now;
                        Update(spif);
                    }
                    // Targets are replaced, not merged. All existing targets of this header are
                    // deleted before the current selection is inserted, so a target dropped from
                    // the selection disappears. For a new header this runs against the freshly
                    // generated id.
                    spifTargetRepository.DeleteAllSpifTargets(company_id, spif.id, false);

                    // Union merges the three selections and drops duplicate entries under the
                    // element type's equality. If any of the three lists is null, Union throws,
                    // which lands in the catch and rolls back.
                    var targets = spifDTO.TargetUsersRolesSelected.Union(spifDTO.TargetAreaSelected).Union(spifDTO.TargetStoreGroupAreaSelected).ToArray();
                    if (targets != null)
                        spifTargetRepository.insertSpifTargets(spif.id, company_id, person_id, targets);

                    // Unlike targets, rewards are saved one by one and none are deleted, so a
                    // stored reward that is missing from this list stays in the database.
                    for (int i = 0; i < spifDTO.Rewards.Count; i++)
                    {
                        var reward = spifDTO.Rewards[i];
                        // A new reward is linked to the header through spif_id and fully stamped.
                        // An existing reward gets only company_id and the last-change fields; its
                        // spif_id and creation values go to the update as the DTO carries them.
                        if (reward.id == 0)
                        {
                            reward.spif_id = spif.id;
                            reward.company_id = company_id;
                            reward.create_user = person_id;
                            reward.create_date = DateTime.Now;
                            reward.last_user = person_id;
                            reward.last_update = DateTime.Now;
                            reward = spifRewardRepository.Insert(reward);
                        }
                        else
                        {
                            reward.company_id = company_id;
                            reward.last_user = person_id;
                            reward.last_update = DateTime.Now;
                            reward = spifRewardRepository.Update(reward);
                        }
                    }
                    // The commit runs only after every header, target and reward write has
                    // succeeded. Any exception before this point skips straight to the rollback.
                    txn.Commit();

                    //update spif ID for viewmodel return;
                    spifDTO.BasicInfo = spif;
                    return spifDTO;
                }
                catch (Exception ex)
                {
                    // Undoes every write made in this transaction, then rethrows the same
                    // exception object, so the caller gets no spifDTO back.
                    txn.Rollback();
                    throw ex;
                }
                finally
                {
                    // Runs after both commit and rollback. Passing true leaves the connection open
                    // for further calls on the same context; otherwise it is closed here.
                    if (!keepDbConnectionOpen)
                    {
                        this.context.conn.Close();
                    }
                }
            }
           
        }

        /// <summary>
        /// Loads the header by id, sets status and the last-change audit fields, and writes the
        /// whole row back, so the other columns keep their stored values. Returns true on success.
        /// On any exception it logs the message with the method label and the header id, then
        /// returns false instead of throwing, so the bool is the caller's only sign of failure.
        /// </summary>
        public bool UpdateSpifStatus(int spif_id, int status, int company_id, int person_id)
        {
            var spif = new SPFHeader();
            try
            {
                spif = Find(spif_id);
                spif.company_id = company_id;
                spif.last_user = person_id;
                spif.last_update = DateTime.Now;
                spif.status = status;
                Update(spif);
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:SPIFHeaderRepository:UpdateSpif", "ID: " + spif.id);
                return false;
            }
        }
    }
}
