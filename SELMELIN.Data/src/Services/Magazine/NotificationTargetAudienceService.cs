/*
 * Synchronises the stored target audience rows of a notification batch with a requested set of
 * audience entries. Both methods load the existing rows and compare them with the request by the
 * pair (audience_type, item_id). Matches are refreshed, unmatched existing rows are deleted, new
 * rows are upserted, and the list is then re-read. The two methods differ only in where new rows
 * come from. Audit users are taken from CurrentProfile.LoginUser, while personID is only passed on
 * to the repository. Any exception is logged and null returned.
 */
using BTInfra.Data;
using log4net.Core;
using Newtonsoft.Json;
using SELMELIN.Data.Repositories.Classes.Magazine;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Magazine;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SELMELIN.Data.Services.Magazine
{
    public class NotificationTargetAudienceService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private NotificationTargetAudienceRepository notificationTargetAudienceRepo { get; set; }

        public NotificationTargetAudienceService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            notificationTargetAudienceRepo = new NotificationTargetAudienceRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public NotificationTargetAudienceService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            notificationTargetAudienceRepo = new NotificationTargetAudienceRepository(dbconnstr, dbprovider, "id");
        }

        public NotificationTargetAudienceService(NotificationTargetAudienceRepository notificationTargetAudienceRepo)
        {
            this.notificationTargetAudienceRepo = notificationTargetAudienceRepo;
        }

        public List<NotificationTargetAudienceDetail> UpsertNotificationBatch(List<NotificationTargetAudienceDetail> tags, int notificationBatchID, int personID, int companyID)
        {
            try
            {
                List<NotificationTargetAudienceDetail> existingTags = new List<POCOs.Magazine.NotificationTargetAudienceDetail>();
                existingTags = notificationTargetAudienceRepo.GetNotificationTargetAudienceList(notificationBatchID, companyID);

                if (existingTags != null)
                {
                    // Only audience_type and item_id are copied, so that pair is the sole
                    // comparison key, and ids or audit fields on incoming items are ignored.
                    var newTags = new List<NotificationTargetAudienceDetail>();

                    foreach (var item in tags)
                    {
                        newTags.Add(new NotificationTargetAudienceDetail
                        {
                            audience_type = item.audience_type,
                            item_id = item.item_id
                        });
                    }

                    // List with no changes
                    List<NotificationTargetAudienceDetail> TagsWithNoChanges = existingTags.Where(ea => newTags.Any(na => na.audience_type == ea.audience_type && na.item_id == ea.item_id)).ToList();

                    // List with new changes
                    List<NotificationTargetAudienceDetail> TagsWithNewChanges = newTags.Where(na => !existingTags.Any(ea => ea.audience_type == na.audience_type && ea.item_id == na.item_id)).ToList();

                    // List with deleted content
                    List<NotificationTargetAudienceDetail> TagsWithDeletedChanges = existingTags.Where(ea => !newTags.Any(na => na.audience_type == ea.audience_type && na.item_id == ea.item_id)).ToList();

                    // Example: existing rows are (1,10) and (2,20), and the request is (2,20) and
                    // (3,30). Then (2,20) is refreshed here, (3,30) is inserted below and (1,10)
                    // is deleted.
                    foreach (var ntc in TagsWithNoChanges)
                    {
                        ntc.last_update = DateTime.Now;
                        // The audit user comes from the current login profile rather than the
                        // personID argument.
                        ntc.last_user = CurrentProfile.LoginUser.person_id;
                        notificationTargetAudienceRepo.UpsertNotificationTargetAudience(ntc, personID, companyID);
                    }

                    foreach (var ntc in TagsWithNewChanges)
                    {
                        // New rows are built from the key pair alone, so the batch, the company
                        // and both create and update stamps must be set before the upsert.
                        ntc.notification_id = notificationBatchID;
                        ntc.company_id = companyID;
                        ntc.last_update = DateTime.Now;
                        ntc.last_user = CurrentProfile.LoginUser.person_id;
                        ntc.create_user = CurrentProfile.LoginUser.person_id;
                        ntc.create_date = DateTime.Now;
                        notificationTargetAudienceRepo.UpsertNotificationTargetAudience(ntc, personID, companyID);
                    }

                    foreach (var ntc in TagsWithDeletedChanges)
                    {
                        // Rows are deleted by their stored id, which exists only on rows loaded
                        // from the repository.
                        notificationTargetAudienceRepo.DeleteNotificationTargetAudience(ntc.id);
                    }
                }
                else
                {
                    foreach (var item in existingTags)
                    {
                        notificationTargetAudienceRepo.DeleteNotificationTargetAudience(item.id);
                    }
                }

                // Re-reading after all writes returns the rows as the repository now holds them,
                // including any ids it assigned.
                return notificationTargetAudienceRepo.GetNotificationTargetAudienceList(notificationBatchID, companyID);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ArticleTagService", "Company ID: " + companyID + " Notification Batch ID: " + notificationBatchID);
                return null;
            }
        }

        public List<NotificationTargetAudienceDetail> UpsertNotificationByAllUser(List<NotificationTargetAudienceDetail> tags, int notificationBatchID, int personID, int companyID)
        {
            try
            {
                var existingTags = new List<NotificationTargetAudienceDetail>();
                existingTags = notificationTargetAudienceRepo.GetNotificationTargetAudienceList(notificationBatchID, companyID);
                if (existingTags != null)
                {
                    var newTags = new List<NotificationTargetAudienceDetail>();

                    foreach (var item in tags)
                    {
                        newTags.Add(new NotificationTargetAudienceDetail
                        {
                            audience_type = item.audience_type,
                            item_id = item.item_id
                        });
                    }

                    // List with no changes
                    List<NotificationTargetAudienceDetail> TagsWithNoChanges = existingTags.Where(ea => newTags.Any(na => na.audience_type == ea.audience_type && na.item_id == ea.item_id)).ToList();

                    // List with new changes
                    List<NotificationTargetAudienceDetail> TagsWithNewChanges = new List<NotificationTargetAudienceDetail>();

                    // New rows come only from GetNotificationforAllUser and only when the request
                    // is empty; a non-empty request inserts nothing new. With an empty request,
                    // newTags is also empty, so every existing row falls into the delete list and
                    // the whole audience is replaced by the all-user list.
                    if (tags.Count == 0)
                    {
                        TagsWithNewChanges = notificationTargetAudienceRepo.GetNotificationforAllUser();

                    }

                    // List with deleted content
                    List<NotificationTargetAudienceDetail> TagsWithDeletedChanges = existingTags.Where(ea => !newTags.Any(na => na.audience_type == ea.audience_type && na.item_id == ea.item_id)).ToList();

                    foreach (var ntc in TagsWithNoChanges)
                    {
                        ntc.last_update = DateTime.Now;
                        ntc.last_user = CurrentProfile.LoginUser.person_id;
                        notificationTargetAudienceRepo.UpsertNotificationTargetAudience(ntc, personID, companyID);
                    }

                    // Each row from the all-user list is stamped with this batch, the company and
                    // the current user before it is upserted.
                    foreach (var ntc in TagsWithNewChanges)
                    {
                        ntc.notification_id = notificationBatchID;
                        ntc.company_id = companyID;
                        ntc.last_update = DateTime.Now;
                        ntc.last_user = CurrentProfile.LoginUser.person_id;
                        ntc.create_user = CurrentProfile.LoginUser.person_id;
                        ntc.create_date = DateTime.Now;
                        notificationTargetAudienceRepo.UpsertNotificationTargetAudience(ntc, personID, companyID);
                    }

                    foreach (var ntc in TagsWithDeletedChanges)
                    {
                        // Existing pairs absent from the request are removed by row id. With an
                        // empty request this covers every existing row.
                        notificationTargetAudienceRepo.DeleteNotificationTargetAudience(ntc.id);
                    }
                }
                else
                {
                    foreach (var item in existingTags)
                    {
                        notificationTargetAudienceRepo.DeleteNotificationTargetAudience(item.id);
                    }
                }

                // The list is read back after the writes so the caller sees the final stored
                // audience.
                return notificationTargetAudienceRepo.GetNotificationTargetAudienceList(notificationBatchID, companyID);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ArticleTagService", "Company ID: " + companyID + " Notification Batch ID: " + notificationBatchID);
                return null;
            }
        }
    }
}
