/*
 * Saves and deletes employee working-hours and company competition records through two Dapper
 * repositories that share one connection string and provider. Both record kinds follow one
 * pattern: a record_id above zero means update, and anything else means insert. Deletes go either
 * by single record or by a batch Guid. The single-record upserts stamp create_user and last_user
 * from CurrentProfile.LoginUser only for new records whose record_id is 0.
 */
using Binarytree.Data;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs.RalreTroManagement.DapperRepoModels;
using System.Collections.Generic;

namespace SELMELIN.Data.Services
{
    public class RalreTroService
    {
        ApplicationDbContext db { get; set; }
        string dbconnstr { get; set; }
        string dbprovider { get; set; }
        private EmployeeWorkingHoursDapperRepo employeeWorkHourRepo { get; set; }
        private CompanyCompetitionDapperRepo companyCompetitionRepo { get; set; }

        public RalreTroService(string dbConnString, string DbProvider
                            , string dbConnStringFiles, string dbProviderFiles
                            , ApplicationDbContext dbCtx)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            db = dbCtx;
            // Both repositories get "record_id" as their third argument, the same field the upsert
            // methods branch on.
            employeeWorkHourRepo = new EmployeeWorkingHoursDapperRepo(dbConnString, DbProvider, "record_id");
            companyCompetitionRepo = new CompanyCompetitionDapperRepo(dbConnString, DbProvider, "record_id");
        }


        public EmployeeWorkingHours AddUpdateEmployeeWorkHours(EmployeeWorkingHours empWorkHours, int personID, int companyID)
        {
            // Only an id of exactly 0 gets the user stamps; a negative id skips them but still
            // falls through to Insert below.
            if (empWorkHours.record_id == 0)
            {
                empWorkHours.create_user = CurrentProfile.LoginUser.person_id;
                empWorkHours.last_user = CurrentProfile.LoginUser.person_id;
            }

            if (empWorkHours.record_id > 0)
            {
                return employeeWorkHourRepo.Update(empWorkHours);
            }
            else
            {
                return employeeWorkHourRepo.Insert(empWorkHours);
            }

        }

        public List<EmployeeWorkingHours> AddUpdateEmployeeWorkHours(List<EmployeeWorkingHours> empWorkHours
                                                                        , int personID, int companyID)
        {
            // No user fields are set here; each item goes straight to Update or Insert by its
            // record_id. Assigning w changes only the lambda's parameter, so the list returned is
            // the same instance holding the same element objects.
            empWorkHours.ForEach(w =>
            {
                if (w.record_id > 0)
                {
                    w = employeeWorkHourRepo.Update(w);
                }
                else {
                    w = employeeWorkHourRepo.Insert(w);
                }
            } );

            return empWorkHours;
        }

        public int DeleteEmpWorkHoursBatch(System.Guid batch_id)
        {
            // Passes on the repository's count from the batch delete.
            return employeeWorkHourRepo.DeleteEntireBatch(batch_id);
        }

        public bool DeleteEmployeeWorkingHours(EmployeeWorkingHours empWorkHours)
        {
            // Returns true whenever Delete returns without throwing.
            employeeWorkHourRepo.Delete(empWorkHours);
            return true;
        }

        public Competition AddUpdateCompanyCompetition(Competition cc, int personID, int companyID)
        {
            // This follows the same stamping rule as the working-hours upsert: only a record_id of
            // 0 sets both user fields.
            if (cc.record_id == 0)
            {
                cc.create_user = CurrentProfile.LoginUser.person_id;
                cc.last_user = CurrentProfile.LoginUser.person_id;
            }

            if (cc.record_id > 0)
            {
                return companyCompetitionRepo.Update(cc);
            }
            else
            {
                return companyCompetitionRepo.Insert(cc);
            }

        }

        public List<Competition> AddUpdateCompanyCompetition(List<Competition> cc
                                                                        , int personID, int companyID)
        {
            // As in the working-hours list overload, reassigning c leaves the list's elements as
            // they were passed in.
            cc.ForEach(c =>
            {
                if (c.record_id > 0)
                {
                    c = companyCompetitionRepo.Update(c);
                }
                else
                {
                    c = companyCompetitionRepo.Insert(c);
                }
            });

            return cc;
        }

        public bool DeleteCompanyCompetition(Competition cc)
        {
            companyCompetitionRepo.Delete(cc);
            return true;
        }

        public int DeleteCOmpanyCompetitionBatch(System.Guid batch_id)
        {
            return companyCompetitionRepo.DeleteEntireBatch(batch_id);
        }

    }
}
