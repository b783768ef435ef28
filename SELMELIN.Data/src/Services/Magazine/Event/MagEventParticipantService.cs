/*
 * Records a member's answer to a magazine event invitation and removes such answers, working
 * through one repository for events and one for participants. An upsert first reads the event,
 * checks a confirmation against the event's max_registrations, and downgrades it to INTERESTED
 * when the event is full. It then looks for the member's existing row to choose between update and
 * insert. Both public operations catch every exception, log it with the company ID and return a
 * failure value instead of throwing.
 */
using System;
using System.Linq;
using SELMELIN.Data.Repositories;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.AspNet.Identity.EntityFramework;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using POCOS = SELMELIN.POCOs;

using System.Transactions;
using System.Security;
using System.Data.SqlClient;
using System.Dynamic;

using SELMELIN.Data.Repositories.Classes.Magazine.Event;
using SynoTo.Data;

namespace SELMELIN.Data.Services.Magazine.Event
{
    public class MagEventParticipantService
    {
        string dbconnstr { get; set; }
        string dbprovider { get; set; }

        NotificationService notificationsSrv { get; set; }

        MagEventRepository magEventRepo { get; set; }
        MagEventParticipantRepository magEventParticipantRepo { get; set; }

        public MagEventParticipantService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;

            magEventParticipantRepo = new MagEventParticipantRepository(dbconnstr, dbprovider, "id");
            magEventRepo = new MagEventRepository(dbconnstr, dbprovider, "id");
        }

        public MagEventParticipantService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;

            magEventParticipantRepo = new MagEventParticipantRepository(dbconnstr, dbprovider, "id");
            magEventRepo = new MagEventRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Takes ready-made repositories, so both operations use whatever connection those
        /// repositories were built with.
        /// </summary>
        public MagEventParticipantService(MagEventParticipantRepository magEventParticipantRepo, MagEventRepository magEventRepo)
        {
            this.magEventParticipantRepo = magEventParticipantRepo;
            this.magEventRepo = magEventRepo;
        }

        /// <summary>
        /// Returns an anonymous object with status 1 and a message once the event exists and the
        /// save returns, and status 0 with a generic message otherwise.
        /// </summary>
        public object UpsertMagEventParticipant(POCOs.Magazine.Events.MagEventParticipantDTO model, int personID, int companyID)
        {
            try
            {
                // This default holds only for a YES request that still fits under the limit. The
                // two branches below replace it.
                string responseMessage = "Your participation is confirmed.";

                // Confirmed
                if (model.status != (int)POCOS.Enums.MagEventParticipantStatus.YES)
                {
                    responseMessage = "Your interest have been recorded.";
                }

                // If no event has this id, nothing is saved and the method falls through to the
                // status 0 reply.
                var eventModel = magEventRepo.GetData("id = " + model.event_id).FirstOrDefault();

                if (eventModel != null)
                {
                    // Validate registrations
                    if (model.status == (int)POCOS.Enums.MagEventParticipantStatus.YES)
                    {
                        // The count covers every confirmed row for the event except this
                        // member's own, so a member already confirmed who confirms again keeps
                        // their place.
                        var totalRegistration = magEventParticipantRepo.GetTotalCount(new { person_id = personID }, "mag_event_id = " + model.event_id + " AND status = " + (int)POCOS.Enums.MagEventParticipantStatus.YES + " AND person_id <> @person_id");
                        // With max_registrations 20 and 20 other confirmed members, the request is
                        // downgraded. With 19 others it stays YES and becomes the twentieth. A
                        // limit of 0 downgrades every confirmation.
                        if (totalRegistration >= eventModel.max_registrations)
                        {
                            // This changes the caller's model object as well as the row saved
                            // below. The member is kept as interested rather than turned away.
                            model.status = (int)POCOS.Enums.MagEventParticipantStatus.INTERESTED;
                            responseMessage = "Thank you for your interest. Event is fully subscribed.";
                        }
                    }

                    // The member's existing row for this event, if any, decides between update and
                    // insert. When several rows match, only the first is used.
                    var eventPartipant = magEventParticipantRepo.GetData("mag_event_id = " + model.event_id + " AND person_id = " + personID).FirstOrDefault();

                    // Save
                    SELMELIN.POCOs.Magazine.Events.MagEventParticipantDetail mod = new POCOs.Magazine.Events.MagEventParticipantDetail();

                    //Update
                    if (eventPartipant != null)
                    {
                        // Carrying the existing id lets the repository overwrite that row instead
                        // of adding a second one for the same member and event.
                        mod = new POCOs.Magazine.Events.MagEventParticipantDetail()
                        {
                            id = eventPartipant.id,
                            mag_event_id = model.event_id,
                            status = model.status,
                            person_id = personID
                        };
                    }

                    //Insert
                    else
                    {
                        // The id is left at its default here, which marks the row as new for the
                        // repository.
                        mod = new POCOs.Magazine.Events.MagEventParticipantDetail()
                        {
                            mag_event_id = model.event_id,
                            status = model.status,
                            person_id = personID
                        };
                    }

                    magEventParticipantRepo.UpsertMagEventParticipant(mod, personID, companyID);

                    return new { status = 1, msg = responseMessage };
                }

                // An unknown event gets the same reply as an exception, so callers cannot tell the
                // two apart.
                return new { status = 0, msg = "There was some problem. Please try again later." };
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, tagged with the company ID. The stack
                // trace is not kept.
                ErrorHandler.ErrorLog(ex.Message, "Data:MagEventParticipantService:UpsertMagEventParticipant", "Company ID |" + companyID);
                return new { status = 0, msg = "There was some problem. Please try again later." };

            }
        }


        /// <summary>
        /// Passes the repository's result straight through. An exception is logged and also
        /// reported as false.
        /// </summary>
        public bool DeleteMagEventParticipant(int personID, int eventID, int companyID)
        {
            try
            {
                return magEventParticipantRepo.DeleteMagEventParticipant(personID, eventID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MagEventParticipantService:DeleteMagEventParticipant", "Company ID |" + companyID);
                return false;
            }
        }
    }
}
