/*
 * Keeps reward transaction lines and the wallet balances they move in step, through one
 * RewardTransactionDetailRepository built or passed in by the constructor. The upsert and both
 * deletes change the balance before they write or remove the line. GetUserList works the other way
 * round: it turns user, role, store and store-group selections into unsaved lines, one per
 * distinct person. The short methods at the end only pass calls through to the repository, and
 * GetUserList uses some of them.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet;
using System;
using System.Collections.Generic;
using System.Transactions;
using SELMELIN.Data.Repositories.Classes.MyWallet.RewardTransaction;
using SELMELIN.POCOs.MyWallet.RewardTransaction;

namespace SELMELIN.Data.Services.MyWallet.RewardTransaction
{
    public class RewardTransactionDetaiService
    {
        #region properties



        /// <summary>
        /// Connection string and provider name from the string constructors; the repository is
        /// built from them with "id" as its third argument.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Only the four-argument constructor creates this, from its separate connection; the other
        /// two constructors leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }

        /// <summary>
        /// Every method below reads and writes through this repository, including the balance
        /// updates and the person lookups behind GetUserList.
        /// </summary>
        private RewardTransactionDetailRepository rewardTransactionDetailRepo { get; set; }
        #endregion properties
        #region Constructor

        public RewardTransactionDetaiService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            rewardTransactionDetailRepo = new RewardTransactionDetailRepository(dbconnstr, dbprovider, "id");

            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        /// <summary>
        /// Builds the same repository as the four-argument constructor but no notification service.
        /// </summary>
        public RewardTransactionDetaiService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            rewardTransactionDetailRepo = new RewardTransactionDetailRepository(dbconnstr, dbprovider, "id");
        }
        #endregion Constructor
        #region Access Constructor
        /// <summary>
        /// Uses a repository built elsewhere; the connection fields and the notification service
        /// stay null.
        /// </summary>
        public RewardTransactionDetaiService(RewardTransactionDetailRepository rewardTransactionDetailRepo)
        {
            this.rewardTransactionDetailRepo = rewardTransactionDetailRepo;
        }
        #endregion Access Constructor

        #region methods


        public RewardTransactionDetailDetail UpsertRewardTransactionDetail(RewardTransactionDetailDetail data, int personID, int companyID)
        {
            try
            {
                // The balance change and the saved line are kept together: when either fails,
                // neither is stored.
                using (var scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted }))
                {
                // Only an existing line (positive id) has its balance updated first; for an id of
                // 0 or below only the upsert runs. This path passes the constant 1 where
                // UpsertcalculateBalanceByApi passes 2.
                if (data.id > 0)
                { 
                rewardTransactionDetailRepo.UpdateBalance(data.id, data.reward_value, data.wallet_id, data.reward_type_id, data.transaction_status_id, data.approval_status_id, data.mywallet_reward_trans_header_id,1, companyID,personID,data.poi_id);
              
                }
              
                RewardTransactionDetailDetail retdata = new RewardTransactionDetailDetail();                          
                                 
                // Null from this method means an exception was logged; the balance update above is
                // then undone with the rest of the transaction.
                var result = rewardTransactionDetailRepo.UpsertRewardTransactionDetail(data, personID, companyID);
                scope.Complete();
                return result;
                }
            }
            catch (Exception e)
            {
                // Any exception from the scope or from either repository call is logged with the
                // company id and turned into null.
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:RewardTransactionDetaiService:UpsertRewardTransactionDetail", "Company ID |" + companyID);
                return null;
            }

        }
        /// <summary>
        /// Arguments pass through in the same order, with 0 added after poi_id. There is no
        /// try/catch, so failures reach the caller, and the result is 1 whenever the call returns.
        /// </summary>
        public int UpdateBalance(int mywallet_reward_trans_detail_id, decimal value, int wallet_id, int reward_type_id, int transaction_status_id, int approval_status_id, int mywallet_reward_trans_header_id,int poi_id, int companyID, int personID)
        {
            rewardTransactionDetailRepo.UpdateBalanceByAdmin(mywallet_reward_trans_detail_id, value, wallet_id, reward_type_id, transaction_status_id, approval_status_id, mywallet_reward_trans_header_id, poi_id, 0,companyID, personID);
            return 1;
        }
        /// <summary>
        /// For a positive id, the balance is first adjusted through DeleteBalance and then the row
        /// is deleted. An id of 0 or below skips the balance step and goes straight to the delete.
        /// Any exception is logged with the id and gives 0.
        /// </summary>
        public int DeleteRewardTransactionDetailByID(int id)
        {
            try
            {
                if (id > 0)
                {
                    rewardTransactionDetailRepo.DeleteBalance(id);

                }
                return rewardTransactionDetailRepo.DeleteRewardTransactionDetailByID(id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:RewardTransactionDetaiService:DeleteRewardTransactionDetailByID", "id | " + id);
                return 0;
            }

        }
        /// <summary>
        /// Same two steps for every line under one header: DeleteAllBalance first, then the rows. A
        /// non-positive header id skips the balance step, and exceptions are logged and give 0.
        /// </summary>
        public int DeleteRewardTransactionDetail(int mywallet_reward_trans_header_id)
        {
            try
            {
                if (mywallet_reward_trans_header_id > 0)
                {
                    rewardTransactionDetailRepo.DeleteAllBalance(mywallet_reward_trans_header_id);

                }
                return rewardTransactionDetailRepo.DeleteRewardTransactionDetail(mywallet_reward_trans_header_id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:RewardTransactionDetaiService:DeleteRewardTransactionDetail", "mywallet_reward_trans_header_id | " + mywallet_reward_trans_header_id);
                return 0;
            }

        }
        /// <summary>
        /// Builds unsaved lines for a bulk reward. Entries must have the form prefix_id: u for a
        /// user, r for a role, s for a store, d for a store group. Other prefixes are skipped, and
        /// nothing here catches the exception a malformed entry raises. Every match is written as a
        /// person-entity-code triple into one comma list, with code 10, 20, 30 or 40 by source, and
        /// the list is split again below.
        /// </summary>
        public List<RewardTransactionDetailDetail> GetUserList(RewardTransactionDetail detailDetail)
        {
            var dd = new List<RewardTransactionDetailDetail>();
            RewardTransactionDetailDetail rewarddetail=new RewardTransactionDetailDetail();
            string userList = "";
            List<int> perids = new List<int>();
            int calc=0;
            if (detailDetail.userList.Count > 0)
            {
                for (int i = 0; i < detailDetail.userList.Count; i++)
                {
                   string[] splitvalue=detailDetail.userList[i].Split('_');
                   if (splitvalue[0] == "u")
                   {
                       // A u entry resolves to one person id, so it adds exactly one triple.
                       int personid = GetSingleUserListByID(Convert.ToInt32(splitvalue[1]));

                       userList = userList == "" ? personid + "-" + splitvalue[1] + "-" + 10 : userList + "," + personid + "-" + splitvalue[1] + "-" + 10;
                   }
                   else if (splitvalue[0] == "r")
                   {
                       var personlist = Getperson_company_roleListByID(Convert.ToInt32(splitvalue[1]));
                       foreach (var item in personlist)
                       {
                           userList = userList == "" ? item + "-" + splitvalue[1] + "-" + 20 : userList + "," + item + "-" + splitvalue[1] + "-" + 20;
                       }
                   }                  
                }
            }
            if (detailDetail.targetList.Count > 0)
            {
                for (int i = 0; i < detailDetail.targetList.Count; i++)
                {
                    string[] splitvalue = detailDetail.targetList[i].Split('_');
                    if (splitvalue[0] == "s")
                    {
                        var personlist = Getcompany_store_usersListByID(Convert.ToInt32(splitvalue[1]));
                        foreach (var item in personlist)
                        {
                            userList = userList == "" ? item + "-" + splitvalue[1] + "-" + 30 : userList + "," + item + "-" + splitvalue[1] + "-" + 30;
                        }
                    }
                    else if (splitvalue[0] == "d")
                    {
                        var personlist = Getcompany_store_group_usersListByID(Convert.ToInt32(splitvalue[1]));
                        foreach (var item in personlist)
                        {
                            userList = userList == "" ? item + "-" + splitvalue[1] + "-" + 40 : userList + "," + item + "-" + splitvalue[1] + "-" + 40;
                        }
                    }
                }
            }
            // Example: u_5, where user 5 maps to person 12, and then r_3 with persons 12 and 14
            // give "12-5-10,12-3-20,14-3-20".
            if (userList != "")
            {
                var persons = userList.Split(',');
                foreach (string str in persons)
                {
                    string[] per=str.Split('-');
                    calc = 0;
                    // Only the first triple for each person becomes a line. In the example, person
                    // 12 keeps entity 5 and type 10, the role's second 12 is skipped, and 14 gets
                    // entity 3 and type 20.
                    foreach (RewardTransactionDetailDetail item in dd)
                    {
                        if (item.wallet_id == Convert.ToInt32(per[0]))
                        {
                            calc = 1;
                            break;
                        }
                    }
                    if (calc == 0)
                    {
                        // Header, reward type, point, value, statuses and comment are copied from
                        // the request unchanged. Rule and module transaction ids are fixed at 0,
                        // and wallet_id is the person id.
                        rewarddetail = new RewardTransactionDetailDetail();
                        rewarddetail.mywallet_reward_trans_header_id = detailDetail.mywallet_reward_trans_header_id;
                        rewarddetail.rule_id = 0;
                        rewarddetail.reward_type_id = detailDetail.reward_type_id;
                        rewarddetail.poi_id = detailDetail.poi_id;
                        rewarddetail.reward_value = detailDetail.reward_value;
                        rewarddetail.transaction_status_id = detailDetail.transaction_status_id;
                        rewarddetail.approval_status_id = detailDetail.approval_status_id;
                        rewarddetail.module_transaction_id = 0;
                        rewarddetail.entity_id = Convert.ToInt32(per[1]);
                        rewarddetail.wallet_id = Convert.ToInt32(per[0]);
                        rewarddetail.type = Convert.ToInt32(per[2]);
                        rewarddetail.comment = detailDetail.comment;
                       dd.Add(rewarddetail);
                    }

                }
            }
            // Empty when no entry matched; nothing is saved here.
            return dd;
        }
        /// <summary>
        /// This and the methods below pass their argument straight to the repository and return its
        /// result unchanged, with no error handling, so exceptions reach the caller.
        /// </summary>
        public int GetSingleUserList(string str)
        {
            return rewardTransactionDetailRepo.GetSingleUserList(str);
        }
        public int GetSingleUserListByID(int id)
        {
            return rewardTransactionDetailRepo.GetSingleUserListByID(id);
        }
        public RewardTransactionDetail GetTransactionOperatorType(int id)
        {
            return rewardTransactionDetailRepo.GetTransactionOperatorType(id);
        }
        public List<RewardTransactionDetail> Getperson_company_roleList(string str)
        {
            return rewardTransactionDetailRepo.Getperson_company_roleList(str);
        }
        public List<int> Getperson_company_roleListByID(int str)
        {
            return rewardTransactionDetailRepo.Getperson_company_roleListByID(str);
        }
        public List<RewardTransactionDetail> Getcompany_store_usersList(string str)
        {
            return rewardTransactionDetailRepo.Getcompany_store_usersList(str);
        }
        public List<int> Getcompany_store_usersListByID(int str)
        {
            return rewardTransactionDetailRepo.Getcompany_store_usersListByID(str);
        }
        public List<RewardTransactionDetail> Getcompany_store_group_usersList(string str)
        {
            return rewardTransactionDetailRepo.Getcompany_store_group_usersList(str);
        }
        public List<int> Getcompany_store_group_usersListByID(int str)
        {
            return rewardTransactionDetailRepo.Getcompany_store_group_usersListByID(str);
        }
        public List<RewardTransactionDetail> GetTransactionDetails(int mywallet_reward_trans_header_id)
        {
            return rewardTransactionDetailRepo.GetTransactionDetails(mywallet_reward_trans_header_id);
        }
        public List<RewardTransactionDetail> GetTempTransactionDetails()
        {
            return rewardTransactionDetailRepo.GetTempTransactionDetails();
        }

        #endregion methods
    }
}
