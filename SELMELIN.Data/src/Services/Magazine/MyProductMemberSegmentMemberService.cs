/*
 * Builds, reads and clears the member lists of member segments. Generation looks up the segment
 * through MyProductMemberSegmentRepository and hands the found detail to
 * MyProductMemberSegmentMemberRepository, which produces the member rows. The batch method repeats
 * this for every published segment. Most methods log exceptions and return null, zero or nothing,
 * but the two generation methods let exceptions reach the caller.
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
using System.Linq;
using System.Web;

namespace SELMELIN.Data.Services.Magazine
{
    public class MyProductMemberSegmentMemberService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }

        private NotificationService notificationsSrv { get; set; }

        private MyProductMemberSegmentMemberRepository myProductMemberSegmentMemberRepo { get; set; }
        private MyProductMemberSegmentRepository myProductMemberSegmentRepo { get; set; }

        /// <summary>
        /// The files connection pair is used only for the notification service.
        /// </summary>
        public MyProductMemberSegmentMemberService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.myProductMemberSegmentMemberRepo = new MyProductMemberSegmentMemberRepository(this.dbconnstr, this.dbprovider, "id");
            this.myProductMemberSegmentRepo = new MyProductMemberSegmentRepository(this.dbconnstr, this.dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public MyProductMemberSegmentMemberService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.myProductMemberSegmentMemberRepo = new MyProductMemberSegmentMemberRepository(this.dbconnstr, this.dbprovider, "id");
            this.myProductMemberSegmentRepo = new MyProductMemberSegmentRepository(this.dbconnstr, this.dbprovider, "id");
        }

        /// <summary>
        /// Takes repositories built elsewhere. The connection fields stay unset, and in this class
        /// only the constructors read them.
        /// </summary>
        public MyProductMemberSegmentMemberService(MyProductMemberSegmentMemberRepository myProductMemberSegmentMemberRepo,
            MyProductMemberSegmentRepository myProductMemberSegmentRepo)
        {
            this.myProductMemberSegmentMemberRepo = myProductMemberSegmentMemberRepo;
            this.myProductMemberSegmentRepo = myProductMemberSegmentRepo;
        }

        /// <summary>
        /// Returns an empty list, not null, when the segment is not found for the company, and the
        /// repository's generated list otherwise. There is no catch here, so repository exceptions
        /// propagate.
        /// </summary>
        public List<MyProductMemberSegmentMemberDetail> GenerateMemberListByMemberSegmentId(int memberSegmentId, int personID, int companyID)
        {
            List<MyProductMemberSegmentMemberDetail> retObj = new List<MyProductMemberSegmentMemberDetail>();
            var primaryDetail = myProductMemberSegmentRepo.GetMyProductMemberSegmentDetail(memberSegmentId, companyID);
            if (primaryDetail != null)
            {
                retObj = myProductMemberSegmentMemberRepo.GenerateMemberListByMemberSegment(primaryDetail, personID, companyID);
            }
            return retObj;
        }

        public MyProductMemberSegmentMemberDetail UpsertMemberSegmentMember(MyProductMemberSegmentMemberDetail data, int personID, int companyID)
        {
            try
            {
                return myProductMemberSegmentMemberRepo.UpsertMemberSegmentMember(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyProductMemberSegmentMemberService:UpsertMemberSegmentMember", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when the lookup throws. Callers must tell that
        /// failure apart from a segment with no members.
        /// </summary>
        public List<MyProductMemberSegmentMemberDetail> GetMemberListByMemberSegmentId(int memberSegmentId, int companyID)
        {
            try
            {
                return myProductMemberSegmentMemberRepo.GetMemberListByMemberSegmentId(memberSegmentId, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyProductMemberSegmentMemberService:GetMemberListByMemberSegmentId", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Zero is returned both for a segment with no members and when the count query throws.
        /// </summary>
        public int GetTotalMembers(int memberSegmentId, int companyID)
        {
            try
            {
                return myProductMemberSegmentMemberRepo.GetTotalMembers(memberSegmentId, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyProductMemberSegmentMemberService:GetTotalMembers", "Company ID |" + companyID);
                return 0;
            }
        }

        /// <summary>
        /// The argument order differs: this method takes the company first, while the repository
        /// call takes the person id first.
        /// </summary>
        public List<MyProductMemberSegmentDetail> GetMemberSegmentByMemberId(int company_id, int person_id)
        {
            try
            {
                return myProductMemberSegmentMemberRepo.GetMemberSegmentByMemberId(person_id, company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyProductMemberSegmentService:getMagazineMemberSegment", "Company ID |" + company_id);
                return null;
            }
        }

        /// <summary>
        /// The repository call takes company_id before member_segment_id, the reverse of this
        /// method's parameters. Errors are logged and not reported to the caller.
        /// </summary>
        public void DeleteMemberByMemberSegmentId(int member_segment_id, int company_id)
        {
            try
            {
                myProductMemberSegmentMemberRepo.DeleteMemberByMemberSegmentId(company_id, member_segment_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyProductMemberSegmentService:DeleteMemberByMemberSegmentId", "Company ID |" + company_id);
            }
        }

        /// <summary>
        /// Regenerates the member list of every segment whose status equals the Published enum
        /// value, passing personID 0 and each segment's own company. With no catch here or in the
        /// called method, the first failing segment stops the rest and its exception reaches the
        /// caller.
        /// </summary>
        public void GenerateMemberListOfMemberSegment()
        {
            // ToList materialises all published segments before any regeneration starts.
            foreach (var obj in myProductMemberSegmentRepo.GetData($"status = {(int)POCOs.Enums.MagMyProductMemberSegmentStatus.Published}", null).ToList())
            {
                GenerateMemberListByMemberSegmentId(obj.id, 0, obj.company_id);
            }
        }
    }
}
