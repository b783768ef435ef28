/*
 * Wraps MemberGroupRepository calls for upserting, deleting and listing member groups, and turns
 * any exception into a logged error with a null or zero result. Each public method makes one
 * repository call. The constructors only decide whether the repository is built from connection
 * strings or passed in ready made.
 */
using Binarytree.Data;
using SynoTo.Data;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.Data.Repositories.Classes.Magazine;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Magazine;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace SELMELIN.Data.Services.Magazine
{
    public class MemberGroupService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }

        private NotificationService notificationsSrv { get; set; }

        private MemberGroupRepository memberGroupRepo { get; set; }

        /// <summary>
        /// Builds the repository from the main connection; the second pair of connection values
        /// goes only to the notification service.
        /// </summary>
        public MemberGroupService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.memberGroupRepo = new MemberGroupRepository(this.dbconnstr, this.dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public MemberGroupService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.memberGroupRepo = new MemberGroupRepository(this.dbconnstr, this.dbprovider, "id");
        }

        /// <summary>
        /// The methods here reach the database only through the repository, so this constructor
        /// needs no connection strings.
        /// </summary>
        public MemberGroupService(MemberGroupRepository memberGroupRepo)
        {
            this.memberGroupRepo = memberGroupRepo;
        }

        public MemberGroupDetail UpsertMemberGroup(MemberGroupDetail data, int personID, int companyID)
        {
            try
            {
                return memberGroupRepo.UpsertMemberGroup(data, personID, companyID);
            }
            catch (Exception ex)
            {
                // A null return is this method's only failure signal, so callers must check for it
                // before using the result.
                ErrorHandler.ErrorLog(ex.Message, "Data:MemberGroupService:UpsertMemberGroup", "Company ID |" + companyID);
                return null;
            }
        }
        public int DeleteMemberGroup(int memberId)
        {
            try
            {
                return memberGroupRepo.DeleteMemberGroup(memberId);
            }
            catch (Exception ex)
            {
                // A result of zero can mean the delete threw here or that the repository itself
                // returned zero. The caller cannot tell the two apart.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MemberGroupService:DeleteMemberGroup", "Member Group ID : " + memberId);
                return 0;
            }
        }

        public List<Generic_DropdownList> GetMemberGroupList(int company_id)
        {
            try
            {
                return memberGroupRepo.GetMemberGroupList(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MemberGroupService:GetMemberGroupList", "Company ID : " + company_id);
                return null;
            }
        }
    }
}
