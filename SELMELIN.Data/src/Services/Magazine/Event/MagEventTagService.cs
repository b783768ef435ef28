/*
 * Keeps the tags of one magazine event in step with a list the caller sends, and creates tags that
 * do not exist yet. The service uses two repositories: TagRepository for the tag records
 * themselves and MagEventTagRepository for the links between event and tag. SaveMagEventTags first
 * inserts every tag marked as new and writes its id back into the incoming item. It then compares
 * the tag ids with the stored links, refreshes, adds or deletes links, and returns the detailed
 * links read back for the event. Any exception is logged and turned into a null return.
 */
using Newtonsoft.Json.Linq;
using SELMELIN.Data.Repositories.Classes.Magazine;
using SELMELIN.Data.Repositories.Classes.Magazine.Event;
using SELMELIN.POCOs.Magazine;
using SELMELIN.POCOs.Magazine.Events;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;

namespace SELMELIN.Data.Services.Magazine.Event
{
    public class MagEventTagService
    {
        #region Properties

        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }

        private MagEventTagRepository magEventTagRepo { get; set; }

        private TagRepository tagRepo { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Only this constructor also builds notificationsSrv; both constructors that take strings
        /// build the two repositories from the same connection settings.
        /// </summary>
        public MagEventTagService(string dbConnString
                               , string DbProvider
                               , string dbConnStringFiles
                               , string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            magEventTagRepo = new MagEventTagRepository(dbconnstr, dbprovider, "id");
            tagRepo = new TagRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public MagEventTagService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            magEventTagRepo = new MagEventTagRepository(dbconnstr, dbprovider, "id");
            tagRepo = new TagRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Takes both repositories ready-made; the connection strings and notificationsSrv stay
        /// null.
        /// </summary>
        public MagEventTagService(MagEventTagRepository magEventTagRepo,
            TagRepository tagRepo
            )
        {
            this.magEventTagRepo = magEventTagRepo;
            this.tagRepo = tagRepo;
        }

        #endregion

        /// <summary>
        /// Saves the existing tags for an magazine event
        /// </summary>
        /// <returns></returns>
        public List<MagEventTagDetail> SaveMagEventTags(List<MagEventTagDetail> tags, int eventID, int personID, int companyID)
        {
            try
            {
                // This step has to come before the comparison, because a new tag has no usable
                // tag_id until Insert returns one. Example: an item labelled with is_new true is
                // stored as a Tag with that label as description, and insertTag.id then goes into
                // tag.tag_id.
                foreach (var tag in tags)
                {
                    if (tag.is_new)
                    {
                        Tag newTag = new Tag()
                        {
                            description = tag.label,
                            company_id = companyID,
                            is_deleted = false,
                            create_date = DateTime.Now,
                            create_user = personID,
                            last_update = DateTime.Now,
                            last_user = personID
                        };
                        Tag insertTag = tagRepo.Insert(newTag);
                        tag.tag_id = insertTag.id;
                    }
                }

                List<MagEventTag> existingTags = new List<MagEventTag>();
                // The empty list made above is replaced by the repository result straight away.
                existingTags = magEventTagRepo.GetExistingTags(companyID, eventID);
                if (existingTags != null)
                {
                    // Links are compared only by tag_id. Each id becomes a fresh MagEventTag
                    // holding just that id, so no other field of the incoming details is carried
                    // into the link rows.
                    var tagIds = tags.Select(x => x.tag_id).ToList();

                    List<MagEventTag> newTags = new List<MagEventTag>();
                    foreach (var tagId in tagIds)
                    {
                        newTags.Add(new MagEventTag { tag_id = tagId });
                    }

                    // Example: stored tag ids {1, 2} and incoming {2, 9} give toUpdate {2}, toAdd
                    // {9} and toDelete {1}.
                    List<MagEventTag> toUpdate = existingTags.Where(ea =>
                            newTags.Any(na => na.tag_id == ea.tag_id
                    )).ToList();

                    List<MagEventTag> toAdd = newTags.Where(na =>
                        !existingTags.Any(ea => ea.tag_id == na.tag_id
                    )).ToList();

                    List<MagEventTag> toDelete = existingTags.Where(ea =>
                        !newTags.Any(na => na.tag_id == ea.tag_id
                    )).ToList();

                    // These are the stored link rows, so only their audit fields are refreshed.
                    // last_user comes from the logged-in profile, while personID goes to the
                    // repository.
                    foreach (var item in toUpdate)
                    {
                        item.last_update = DateTime.Now;
                        item.last_user = CurrentProfile.LoginUser.person_id;
                        magEventTagRepo.UpsertMagEventTag(item, personID, companyID);
                    }

                    // New links get the event and company keys and full audit fields before they
                    // are upserted.
                    foreach (var item in toAdd)
                    {
                        item.mag_event_id = eventID;
                        item.company_id = companyID;
                        item.last_update = DateTime.Now;
                        item.last_user = CurrentProfile.LoginUser.person_id;
                        item.create_user = CurrentProfile.LoginUser.person_id;
                        item.create_date = DateTime.Now;
                        magEventTagRepo.UpsertMagEventTag(item, personID, companyID);
                    }

                    foreach (var item in toDelete)
                    {
                        magEventTagRepo.Delete(item);
                    }
                }
                else
                {
                    foreach (var existingTag in existingTags)
                    {
                        magEventTagRepo.Delete(existingTag);
                    }
                }

                // Reads back through GetExistingTagsByEvent, which gives MagEventTagDetail items,
                // unlike the MagEventTag rows used in the comparison above.
                return magEventTagRepo.GetExistingTagsByEvent(companyID, eventID);
            }
            catch (Exception ex)
            {
                // Tags inserted by the first loop, and any link changes made before the failure,
                // are not undone by this method; the caller gets only null.
                ErrorHandler.ErrorLog(ex.Message, "Data:MagEventTagService", "Company ID: " + companyID + " Event ID: " + eventID + "");
                return null;
            }
        }
    }
}
