/*
 * Keeps a member's group memberships in line with a list picked in a dropdown, and passes single
 * upserts, deletes and lookups through to MemberGroupMemberRepository. UpserMemberGroupMemberList
 * loads the member's current memberships and matches them to the selected values by
 * member_group_id. It refreshes audit fields on kept memberships, inserts new ones and deletes
 * dropped ones, then re-reads the selection in dropdown form. Audit users come from the logged-in
 * profile. Each public method logs a caught exception through ErrorHandler and returns null, or 0
 * for the delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using SELMELIN.Data.Repositories.Classes.Magazine;
using SELMELIN.POCOs.Magazine;
using SELMELIN.Utilities;
using RestSharp;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;

namespace SELMELIN.Data.Services.Magazine
{
    public class MemberGroupMemberService
    {

        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private MemberGroupMemberRepository memberGroupMemberRepo { get; set; }

        /// <summary>
        /// The Files connection pair is used only for the NotificationService.
        /// </summary>
        public MemberGroupMemberService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            memberGroupMemberRepo = new MemberGroupMemberRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public MemberGroupMemberService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            memberGroupMemberRepo = new MemberGroupMemberRepository(dbconnstr, dbprovider, "id");

        }

        /// <summary>
        /// Takes a ready repository, so the connection fields and notificationsSrv stay null.
        /// </summary>
        public MemberGroupMemberService(MemberGroupMemberRepository memberGroupRepo )
        {
            memberGroupMemberRepo = memberGroupRepo;
        }

        /// <summary>
        /// The selection is the full desired set, so groups the member belongs to but that are
        /// absent from data are deleted. Example: a member in groups 4 and 7 with data values 7 and
        /// 9 keeps 7 with fresh audit fields, gets 9 inserted and has 4 deleted.
        /// </summary>
        public List<MemberGroupMemberDropdownSelected> UpserMemberGroupMemberList(List<MemberGroupMemberDropdownSelected> data, int personID, int companyID) {
            try {

                List<MemberGroupMemberDetail> existingMemberGroups = new List<MemberGroupMemberDetail> {};

                existingMemberGroups = memberGroupMemberRepo.getMagazineMemberGroupMemberListByUserID(companyID, personID);
               
                if (existingMemberGroups != null)
                {
                    // Each dropdown item's value is a member_group_id; wrapping the values as
                    // detail objects lets the set comparisons below match on one property.
                    List<int> newMemberGroupList = (data.Select(x => x.value)).ToList();

                    List<MemberGroupMemberDetail> newMemberGroups = new List<MemberGroupMemberDetail>();

                    foreach (var memberGroup in newMemberGroupList) {
                        newMemberGroups.Add(new MemberGroupMemberDetail
                        {
                            member_group_id = memberGroup
                        });
                    }

                    // Splits rows into kept, added and dropped groups, each found by scanning the
                    // other list for a matching member_group_id.
                    var existingGroupWithValue = existingMemberGroups.Where(ea => newMemberGroups.Any(na => na.member_group_id == ea.member_group_id)).ToList();

                    var newGroupWithValue = newMemberGroups.Where(na => !existingMemberGroups.Any(ea => ea.member_group_id == na.member_group_id)).ToList();

                    var removedGroupsWithValue = existingMemberGroups.Where(ea => !newMemberGroups.Any(na => na.member_group_id == ea.member_group_id)).ToList();

                    // Kept memberships carry no data of their own, so the upsert here only records
                    // who touched them and when.
                    foreach (var existingGroup in existingGroupWithValue)
                    {
                        existingGroup.last_update = DateTime.Now;
                        existingGroup.last_user = CurrentProfile.LoginUser.person_id;
                        memberGroupMemberRepo.UpsertMemberGroupMember(existingGroup, personID, companyID);
                    }

                    // New entries hold only member_group_id, so person, company and the create and
                    // update audit data are filled before upserting. A value listed twice in data
                    // becomes two entries and two upserts.
                    foreach (var newGroup in newGroupWithValue)
                    {
                        newGroup.person_id = personID;
                        newGroup.company_id = companyID;
                        newGroup.last_update = DateTime.Now;
                        newGroup.last_user = CurrentProfile.LoginUser.person_id;
                        newGroup.create_user = CurrentProfile.LoginUser.person_id;
                        newGroup.create_date = DateTime.Now;
                        memberGroupMemberRepo.UpsertMemberGroupMember(newGroup, personID, companyID);
                    }

                    foreach (var removedGroup in removedGroupsWithValue)
                    {
                        // Converted to the MemberGroupMember entity that the repository's Delete
                        // accepts.
                        MemberGroupMember toRemoveData = new MemberGroupMember(removedGroup);
                        memberGroupMemberRepo.Delete(toRemoveData);
                    }
                } else {
                    foreach (var existingGroup in existingMemberGroups)
                    {
                        MemberGroupMember toRemoveData = new MemberGroupMember(existingGroup);
                        memberGroupMemberRepo.Delete(toRemoveData);
                    }
                }
               

                // Read after all writes, returning the stored memberships in the same dropdown
                // shape as the input.
                return memberGroupMemberRepo.getMagazineMemberGroupMemberByUserID(companyID, personID);

            } catch (Exception e) {
                // Writes made before the exception are not undone; the caller just gets null.
                ErrorHandler.ErrorLog(e.Message, "Data:MemberGroupMemberService", "Company ID: " + companyID + " Member ID: " + personID);
                return null;
            }
        }

        public MemberGroupMemberDetail UpsertMemberGroupMember(MemberGroupMemberDetail data, int personID, int companyID)
        {
            try
            {
                return memberGroupMemberRepo.UpsertMemberGroupMember(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MemberGroupMemberService:UpsertMemberGroupMember", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Returns the repository's int result, or 0 after logging if it throws.
        /// </summary>
        public int DeleteMemberGroup(int memberGroupMemberId)
        {
            try
            {
                return memberGroupMemberRepo.DeleteMemberGroupMember(memberGroupMemberId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MemberGroupMemberService:DeleteMemberGroupMember", "Member Group Member ID : " + memberGroupMemberId);
                return 0;
            }
        }

        /// <summary>
        /// Looks up by company and person through the repository's GetMemberGroupMemberList, a
        /// different query from the one the list update reads.
        /// </summary>
        public List<MemberGroupMemberDetail> GetMemberGroupList(int company_id, int person_id)
        {
            try
            {
                return memberGroupMemberRepo.GetMemberGroupMemberList(company_id, person_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MemberGroupMemberService:GetMemberGroupMemberList", "Company ID : " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Filters by group rather than by person.
        /// </summary>
        public List<MemberGroupMemberDetail> GetMemberGroupListByGroupId(int company_id, int group_id)
        {
            try
            {
                return memberGroupMemberRepo.GetMemberGroupListByGroupId(company_id, group_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MemberGroupMemberService:GetMemberGroupListByGroupId", "Company ID : " + company_id);
                return null;
            }
        }

        public List<MemberGroupMemberDropdownSelected> getMagazineMemberGroupMemberByUserID(int company_id, int person_id)
        {
            try
            {
                return memberGroupMemberRepo.getMagazineMemberGroupMemberByUserID(company_id, person_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MemberGroupMemberService:getMagazineMemberGroupMemberByUserID", "Company ID : " + company_id);
                return null;
            }
        }
    }
}
