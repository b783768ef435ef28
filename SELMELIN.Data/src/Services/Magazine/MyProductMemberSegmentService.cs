/*
 * Manages member segments: reading one with its members, saving, deleting, listing, and moving
 * scheduled segments between statuses. Segment rows go through MyProductMemberSegmentRepository
 * and member rows through MyProductMemberSegmentMemberRepository; reads combine both. The
 * scheduled jobs first change a segment's status and then regenerate or delete its members.
 * Callers see the status number as the name of the matching MagMyProductMemberSegmentStatus value.
 * Errors are logged and turned into null, zero or a skipped segment, except in the two
 * pass-through methods that call the repositories without a catch.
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
using static SELMELIN.POCOs.Enums;

namespace SELMELIN.Data.Services.Magazine
{
    public class MyProductMemberSegmentService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }

        private NotificationService notificationsSrv { get; set; }

        private MyProductMemberSegmentRepository myProductMemberSegmentRepo { get; set; }
        private MyProductMemberSegmentMemberRepository myProductMemberSegmentMemberRepo { get; set; }


        /// <summary>
        /// The files connection pair is used only for the notification service.
        /// </summary>
        public MyProductMemberSegmentService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.myProductMemberSegmentRepo = new MyProductMemberSegmentRepository(this.dbconnstr, this.dbprovider, "id");
            this.myProductMemberSegmentMemberRepo = new MyProductMemberSegmentMemberRepository(this.dbconnstr, this.dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public MyProductMemberSegmentService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.myProductMemberSegmentRepo = new MyProductMemberSegmentRepository(this.dbconnstr, this.dbprovider, "id");
            this.myProductMemberSegmentMemberRepo = new MyProductMemberSegmentMemberRepository(this.dbconnstr, this.dbprovider, "id");
        }

        public MyProductMemberSegmentService(MyProductMemberSegmentRepository myProductMemberSegmentRepo,
            MyProductMemberSegmentMemberRepository myProductMemberSegmentMemberRepo)
        {
            this.myProductMemberSegmentRepo = myProductMemberSegmentRepo;
            this.myProductMemberSegmentMemberRepo = myProductMemberSegmentMemberRepo;
        }

        /// <summary>
        /// A segmentID of zero or less returns a new empty detail without touching the database. A
        /// missing segment returns whatever the repository gave, possibly null. Only a detail with
        /// an id above zero gets its label, members and count filled.
        /// </summary>
        public MyProductMemberSegmentDetail GetMyProductMemberSegment(int segmentID, int companyID)
        {
            try
            {
                MyProductMemberSegmentDetail retObj = new MyProductMemberSegmentDetail();
                if (segmentID > 0)
                {
                    retObj = myProductMemberSegmentRepo.GetMyProductMemberSegmentDetail(segmentID, companyID);

                    if (retObj != null && retObj.id > 0)
                    {
                        // The cast does not check the value, so a status with no matching enum
                        // member yields its number as the label.
                        POCOs.Enums.MagMyProductMemberSegmentStatus enumstatus = (POCOs.Enums.MagMyProductMemberSegmentStatus)retObj.status;
                        retObj.status_label = enumstatus.ToString();
                        retObj.Members = myProductMemberSegmentMemberRepo.GetMemberListByMemberSegmentId(segmentID, companyID);

                        // The count comes from its own repository query, not from Members.Count.
                        retObj.current_member_count = myProductMemberSegmentMemberRepo.GetTotalMembers(segmentID, companyID);
                    }
                }
                return retObj;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyProductMemberSegmentService:GetMyProductMemberSegment", "articleID: " + segmentID);
                return null;
            }
        }

        /// <summary>
        /// The calculation date is set to local DateTime.Now on the caller's object before saving.
        /// If the repository returns null, reading its status throws, and the method logs and
        /// returns null.
        /// </summary>
        public MyProductMemberSegmentDetail UpsertMyProductMemberSegment(MyProductMemberSegmentDetail data, int personID, int companyID)
        {
            try
            {
                data.last_calculation_date = DateTime.Now;
                var retObj = myProductMemberSegmentRepo.UpsertMyProductMemberSegment(data, personID, companyID);
                retObj.status_label = ((POCOs.Enums.MagMyProductMemberSegmentStatus)retObj.status).ToString();
                return retObj;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyProductMemberSegmentService:UpsertMyProductMemberSegment", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Returns the repository's result, or 0 after a logged failure.
        /// </summary>
        public int DeleteMemberSegment(int segmentId)
        {
            try
            {
                return myProductMemberSegmentRepo.DeleteMemberSegment(segmentId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyProductMemberSegmentService:DeleteMemberSegment", "Member Segment ID : " + segmentId);
                return 0;
            }
        }

        public List<MyProductMemberSegmentCustomAttributeVM> GetSegmentCustomAttribute(int companyId, int memberSegmentId)
        {
            try
            {
                return myProductMemberSegmentRepo.GetSegmentCustomAttribute(companyId, memberSegmentId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyProductMemberSegmentService:GetSegmentCustomAttribute", "Company ID |" + companyId);
                return null;
            }
        }

        public List<Generic_DropdownList> GetMemberSegmentList(int company_id)
        {
            try
            {
                return myProductMemberSegmentRepo.GetMemberSegmentList(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyProductMemberSegmentService:GetMemberSegmentList", "Company ID |" + company_id);
                return null;
            }
        }

        /// <summary>
        /// Passes straight to the repository with no catch, so exceptions reach the caller. The
        /// same holds for GetMemberList_ByMemberSegmentId below.
        /// </summary>
        public List<MyProductMemberSegmentMemberDetail> GenerateMemberSegmentListByMemberId(int memberId, int personID, int companyID)
        {
            return myProductMemberSegmentRepo.GenerateMemberSegmentListByMemberId(memberId, personID, companyID);
        }

        public List<MyProductMemberSegmentMemberDetail> GetMemberList_ByMemberSegmentId(int segmentID, int companyID)
        {
            return myProductMemberSegmentMemberRepo.GetMemberList_ByMemberSegmentId(segmentID, companyID);

        }

        /// <summary>
        /// Publishes every segment the repository reports as due, then generates its member list
        /// with personID 0. The inner try keeps one failing segment from stopping the others, and
        /// the outer try covers the fetch.
        /// </summary>
        public void Update_Scheduled_Member_Segment_Status_To_Published()
        {
            try
            {
                List<MyProductMemberSegment> myProductMemberSegmentList = myProductMemberSegmentRepo.Get_Member_Segment_To_Publish();
                MagMyProductMemberSegmentStatus magArticleStatus = MagMyProductMemberSegmentStatus.Published;
                foreach (var myProductMemberSegment in myProductMemberSegmentList)
                {
                    try
                    {
                        // The status is updated before members are generated. A later failure in
                        // generation does not undo that update here, so the segment stays
                        // Published.
                        myProductMemberSegmentRepo.Update_Scheduled_Member_Segment_Status(myProductMemberSegment, (int)magArticleStatus);
                        // The generator takes a detail object, so the plain segment is wrapped in
                        // one.
                        var segmentDetailForNodes = new MyProductMemberSegmentDetail(myProductMemberSegment);
                        myProductMemberSegmentMemberRepo.GenerateMemberListByMemberSegment(segmentDetailForNodes, 0, myProductMemberSegment.company_id);
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.ErrorLog(ex.Message, "Data:MyProductMemberSegmentService:Update_Scheduled_Member_Segment_Status_To_Published", "My Product Member Segment Id : " + myProductMemberSegment.id);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only when fetching or iterating the due list throws, since each segment
                // has its own catch, so there is no segment id to log.
                ErrorHandler.ErrorLog(ex.Message, "Data:MyProductMemberSegmentService:Update_Scheduled_Member_Segment_Status_To_Published", "");
            }
        }

        /// <summary>
        /// Closes every segment the repository reports as due for archiving, setting the Closed
        /// status and then deleting its member rows. Each segment is handled in its own try, as in
        /// the publish job.
        /// </summary>
        public void Update_Scheduled_Member_Segment_Status_To_Archived()
        {
            try
            {
                var myProductMemberSegmentList = myProductMemberSegmentRepo.Get_Member_Segments_To_Archive();
                MagMyProductMemberSegmentStatus magProductMemberSegmentStatus = MagMyProductMemberSegmentStatus.Closed;
                foreach (var myProductMemberSegment in myProductMemberSegmentList)
                {
                    try
                    {
                        myProductMemberSegmentRepo.Update_Scheduled_Member_Segment_Status(myProductMemberSegment, (int)magProductMemberSegmentStatus);
                        // If this delete throws, the segment has already been set to Closed and
                        // keeps its stored members.
                        myProductMemberSegmentMemberRepo.DeleteMemberByMemberSegmentId(myProductMemberSegment.company_id, myProductMemberSegment.id);
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.ErrorLog(ex.Message, "Data:MyProductMemberSegmentService:Update_Scheduled_Member_Segment_Status_To_Archived", "My Product Member Segment Id : " + myProductMemberSegment.id);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyProductMemberSegmentService:Update_Scheduled_Member_Segment_Status_To_Archived", "");
            }
        }
    }
}
