/*
 * Keeps a member's stored custom field values in line with a submitted list, and passes single
 * upserts and reads through to MemberCustomFieldRepository. Both list methods follow the same
 * steps. They load the member's current rows and match them to the submitted entries by
 * custom_field_setting_id against param_id. They update matched rows, insert unmatched entries and
 * delete rows the list no longer names, then read the result back as view models. The two differ
 * only in where the audit user comes from: the logged-in profile or the personID argument. Every
 * public method logs a caught exception through ErrorHandler and returns null instead of throwing.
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
    public class MemberCustomFieldService
    {
       
        /// <summary>
        /// Connection settings are kept only by the string-based constructors; the constructor that
        /// takes a repository leaves them null.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Set only by the four-argument constructor; the other two constructors leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        private MemberCustomFieldRepository memberCustomFieldRepo { get; set; }

        /// <summary>
        /// The first connection pair feeds the repository and the second, Files pair feeds the
        /// NotificationService.
        /// </summary>
        public MemberCustomFieldService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            memberCustomFieldRepo = new MemberCustomFieldRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public MemberCustomFieldService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            memberCustomFieldRepo = new MemberCustomFieldRepository(dbconnstr, dbprovider, "id");

        }

        /// <summary>
        /// Takes a ready repository, so the connection fields and notificationsSrv stay null.
        /// </summary>
        public MemberCustomFieldService(MemberCustomFieldRepository memberCustomFieldRepo)
        {
            this.memberCustomFieldRepo = memberCustomFieldRepo;
        }
       
        /// <summary>
        /// Treats data as the full desired set for this member, so any stored setting missing from
        /// data is deleted. Example: stored settings 1 and 2 with data param_ids 2 and 3 gives
        /// setting 2 its new value, inserts 3 and deletes 1.
        /// </summary>
        public List<MemberCustomFieldVM> UpsertMemberCustomFieldList(List<MemberCustomFieldVM> data, int personID, int companyID)
        {
            try
            {
                List<MemberCustomFieldDetail> existingMemberGroups = new List<MemberCustomFieldDetail> { };

                existingMemberGroups = memberCustomFieldRepo.GetMemberCustomFieldList(companyID, personID);
               
                if (existingMemberGroups != null)
                {
                    // Each submitted param_id becomes a detail object carrying only
                    // custom_field_setting_id, so the set comparisons below match on a single
                    // property.
                    List<int> newMemberGroupList = (data.Select(x => x.param_id)).ToList();

                    List<MemberCustomFieldDetail> newMemberGroups = new List<MemberCustomFieldDetail>();

                    foreach (var memberGroup in newMemberGroupList)
                    {
                        newMemberGroups.Add(new MemberCustomFieldDetail
                        {
                            custom_field_setting_id = memberGroup
                        });
                    }

                    // The three lists split rows by custom_field_setting_id: stored and still
                    // submitted, submitted but not stored, and stored but no longer submitted.
                    // Each Any check scans the other list, so the cost grows with the product of
                    // the two sizes.
                    var existingGroupWithValue = existingMemberGroups.Where(ea => newMemberGroups.Any(na => na.custom_field_setting_id == ea.custom_field_setting_id)).ToList();

                    var newGroupWithValue = newMemberGroups.Where(na => !existingMemberGroups.Any(ea => ea.custom_field_setting_id == na.custom_field_setting_id)).ToList();

                    var removedGroupsWithValue = existingMemberGroups.Where(ea => !newMemberGroups.Any(na => na.custom_field_setting_id == ea.custom_field_setting_id)).ToList();

                    foreach (var existingGroup in existingGroupWithValue)
                    {                        
                        // Where data repeats a param_id, FirstOrDefault takes the first entry's
                        // value.
                        var updateData = data.Where(x => x.param_id == existingGroup.custom_field_setting_id).FirstOrDefault();
                        existingGroup.value = updateData?.value ?? 0;
                        existingGroup.last_update = DateTime.Now;
                        // The audit user is the logged-in profile, not the member being edited.
                        existingGroup.last_user = CurrentProfile.LoginUser.person_id;
                        memberCustomFieldRepo.UpsertMemberCustomField(existingGroup, personID, companyID);
                    }

                    // These entries start with id 0 and only the setting id set, so person,
                    // company and both audit pairs are filled here before the repository upsert. A
                    // param_id repeated in data yields two such entries, and both are upserted
                    // with the first entry's value.
                    foreach (var newGroup in newGroupWithValue)
                    {
                        var newData = data.Where(x => x.param_id == newGroup.custom_field_setting_id).FirstOrDefault();
                        newGroup.value = newData?.value ?? 0;
                        newGroup.person_id = personID;
                        newGroup.company_id = companyID;
                        newGroup.last_update = DateTime.Now;
                        newGroup.last_user = CurrentProfile.LoginUser.person_id;
                        newGroup.create_user = CurrentProfile.LoginUser.person_id;
                        newGroup.create_date = DateTime.Now;
                        memberCustomFieldRepo.UpsertMemberCustomField(newGroup, personID, companyID);
                    }

                    foreach (var removedGroup in removedGroupsWithValue)
                    {
                        // The copy constructor turns the detail row into the MemberCustomField
                        // entity that Delete takes.
                        MemberCustomField toRemoveData = new MemberCustomField(removedGroup);
                        memberCustomFieldRepo.Delete(toRemoveData);
                    }
                }
                else
                {
                    foreach (var existingGroup in existingMemberGroups)
                    {
                        MemberCustomField toRemoveData = new MemberCustomField(existingGroup);
                        memberCustomFieldRepo.Delete(toRemoveData);
                    }
                }


                // Re-read after all writes so the caller gets the stored state as view models
                // rather than the submitted list.
                return memberCustomFieldRepo.GetMemberCustomFields(companyID, personID);
            }
            catch (Exception e)
            {
                // Writes made before the exception are not undone here; the caller only sees null.
                ErrorHandler.ErrorLog(e.Message, "Data:MemberCustomFieldService:UpsertMemberCustomFieldList", "Company ID: " + companyID + " Member ID: " + personID);
                return null;
            }
        }

        /// <summary>
        /// Passes straight through; returns the repository's result, or null after logging if it
        /// throws.
        /// </summary>
        public MemberCustomFieldDetail UpsertMemberCustomField(MemberCustomFieldDetail data, int personID, int companyID)
        {
            try
            {
                return memberCustomFieldRepo.UpsertMemberCustomField(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MemberCustomFieldService:UpsertMemberCustomField", "Company ID |" + companyID);
                return null;
            }
        }

        public List<MemberCustomFieldVM> GetMemberCustomFields(int companyId, int memberId)
        {
            try
            {
                return memberCustomFieldRepo.GetMemberCustomFields(companyId, memberId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MemberCustomFieldService:GetMemberCustomFields", "Company ID |" + companyId);
                return null;
            }
        }

        /// <summary>
        /// Runs the same reconciliation as UpsertMemberCustomFieldList, but personID also fills
        /// last_user and create_user, so no logged-in profile is read.
        /// </summary>
        public List<MemberCustomFieldVM> UpdateMemberCustomFieldList(List<MemberCustomFieldVM> data, int personID, int companyID)
        {
            try
            {
                List<MemberCustomFieldDetail> existingMemberGroups = new List<MemberCustomFieldDetail> { };

                existingMemberGroups = memberCustomFieldRepo.GetMemberCustomFieldList(companyID, personID);

                if (existingMemberGroups != null)
                {
                    List<int> newMemberGroupList = (data.Select(x => x.param_id)).ToList();

                    List<MemberCustomFieldDetail> newMemberGroups = new List<MemberCustomFieldDetail>();

                    foreach (var memberGroup in newMemberGroupList)
                    {
                        newMemberGroups.Add(new MemberCustomFieldDetail
                        {
                            custom_field_setting_id = memberGroup
                        });
                    }

                    var existingGroupWithValue = existingMemberGroups.Where(ea => newMemberGroups.Any(na => na.custom_field_setting_id == ea.custom_field_setting_id)).ToList();

                    var newGroupWithValue = newMemberGroups.Where(na => !existingMemberGroups.Any(ea => ea.custom_field_setting_id == na.custom_field_setting_id)).ToList();

                    var removedGroupsWithValue = existingMemberGroups.Where(ea => !newMemberGroups.Any(na => na.custom_field_setting_id == ea.custom_field_setting_id)).ToList();

                    foreach (var existingGroup in existingGroupWithValue)
                    {
                        var updateData = data.Where(x => x.param_id == existingGroup.custom_field_setting_id).FirstOrDefault();
                        existingGroup.value = updateData?.value ?? 0;
                        existingGroup.last_update = DateTime.Now;
                        // Here the audit user is the member itself, unlike the profile user in the
                        // upsert variant.
                        existingGroup.last_user = personID;
                        memberCustomFieldRepo.UpsertMemberCustomField(existingGroup, personID, companyID);
                    }

                    foreach (var newGroup in newGroupWithValue)
                    {
                        var newData = data.Where(x => x.param_id == newGroup.custom_field_setting_id).FirstOrDefault();
                        newGroup.value = newData?.value ?? 0;
                        newGroup.person_id = personID;
                        newGroup.company_id = companyID;
                        newGroup.last_update = DateTime.Now;
                        newGroup.last_user = personID;
                        newGroup.create_user = personID;
                        newGroup.create_date = DateTime.Now;
                        memberCustomFieldRepo.UpsertMemberCustomField(newGroup, personID, companyID);
                    }

                    foreach (var removedGroup in removedGroupsWithValue)
                    {
                        MemberCustomField toRemoveData = new MemberCustomField(removedGroup);
                        memberCustomFieldRepo.Delete(toRemoveData);
                    }
                }
                else
                {
                    foreach (var existingGroup in existingMemberGroups)
                    {
                        MemberCustomField toRemoveData = new MemberCustomField(existingGroup);
                        memberCustomFieldRepo.Delete(toRemoveData);
                    }
                }

                return memberCustomFieldRepo.GetMemberCustomFields(companyID, personID);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:MemberCustomFieldService:UpdateMemberCustomFieldList", "Company ID: " + companyID + " Member ID: " + personID);
                return null;
            }
        }
    }
}
