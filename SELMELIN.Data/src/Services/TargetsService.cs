/*
 * Manages daily agenda files whose metadata and file bytes are kept by two repositories, built on
 * the main and the files connection and linked by record_id. Inserting writes the metadata row
 * first, reuses its record_id for the bytes row, and repeats this for each following day up to
 * activeUntil. Before each day's insert, DeleteAgendaForDate clears any existing record for that
 * date. Reads query both repositories and merge the metadata with file_data into a new
 * DailyAgendaRecord. Date filters are written into the where text as yyyy-MM-dd strings.
 */
using BTInfra.Data;
using Microsoft.Win32.TaskScheduler;
using Npgsql;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.POCOs.Targets;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Web;

namespace SELMELIN.Data.Services
{
    public class TargetsService
    {
        #region PROPERTIES  --------------------------------------------------------------

        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private TargetsDailyAgendaRepo dailyAgendaRepo { get; set; }
        private TargetsDailyAgendaRepoData dailyAgendaRepoData { get; set; }


        #endregion

        #region CONSTRUCTORS

        public TargetsService(string dbConnString, string DbProvider, string dbFilesConnString, string dbFilesProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            dailyAgendaRepo = new TargetsDailyAgendaRepo(dbConnString, dbprovider, "record_id");
            dailyAgendaRepoData = new TargetsDailyAgendaRepoData(dbFilesConnString, dbFilesProvider, "record_id");

        }

        #endregion


        #region METHODS
        /// <summary>
        /// Each bound is optional, and default(DateTime) means unbounded. Both bounds set give
        /// "reference_date &gt;='…' AND reference_date &lt;='…'", while neither gives an empty
        /// filter string for GetData.
        /// </summary>
        public List<DailyAgendaRecord> GetDailyAgendaRecords(DateTime from = default(DateTime), DateTime to = default(DateTime))
        {
            string whereParams = string.Empty;
            if (from != default(DateTime))
            {
                whereParams = whereParams + "reference_date >='" + from.ToString("yyyy-MM-dd") + "'";
            }
            if (to != default(DateTime))
            {
                if (whereParams.Length == 0)
                {
                    whereParams = whereParams + "reference_date <='" + to.ToString("yyyy-MM-dd") + "'";
                }
                else
                {
                    whereParams = whereParams + " AND reference_date <='" + to.ToString("yyyy-MM-dd") + "'";
                }
            }

            return dailyAgendaRepo.GetData(whereParams).ToList();
        }

        /// <summary>
        /// copyForData snapshots the input before data is replaced by the objects Insert returns,
        /// so its file bytes and fields can be reused for later days and returned.
        /// </summary>
        public DailyAgendaRecord InsertAgendaRecord(DailyAgendaRecord data, DateTime activeUntil)
        {
            DailyAgendaRecord copyForData = new DailyAgendaRecord
            {
                company_id = data.company_id,
                reference_date = data.reference_date,
                file_name = data.file_name,
                file_data = data.file_data,
                file_extension = data.file_extension,
                create_user = data.create_user,
                record_id = data.record_id,
                create_date = data.create_date
            };


            DateTime newRefDate = data.reference_date;
            //Delete before adding
            this.DeleteAgendaForDate(data.reference_date);
            // The metadata row goes in first; the record_id it returns is carried into the bytes
            // row, keeping both halves under one id.
            data = dailyAgendaRepo.Insert(data);
            // The returned copy gets the new id as well.
            copyForData.record_id = data.record_id;
            // file_data is put back on the inserted object before it is sent to the data
            // repository.
            data.file_data = copyForData.file_data;
            data = dailyAgendaRepoData.Insert(data);


            // Each later day up to activeUntil, inclusive, gets its own pair of rows with the same
            // bytes. For example, start day D and activeUntil D+2 give three days in total.
            newRefDate = newRefDate.AddDays(1);
            if (newRefDate <= activeUntil)
            {
                while (newRefDate <= activeUntil)
                {
                    
                    // record_id starts at 0 here; the id used for the bytes row comes from what
                    // Insert returns.
                    DailyAgendaRecord innerData = new DailyAgendaRecord
                    {
                        reference_date = newRefDate,
                        company_id = copyForData.company_id,
                        create_user = copyForData.create_user,
                        file_name = copyForData.file_name,
                        file_extension = copyForData.file_extension,
                        record_id = 0
                    };
                    //Delete before inserting 
                    this.DeleteAgendaForDate(innerData.reference_date);


                    innerData = dailyAgendaRepo.Insert(innerData);
                    innerData.file_data = copyForData.file_data;


                    innerData = dailyAgendaRepoData.Insert(innerData);
                    newRefDate = newRefDate.AddDays(1);


                }

            }
            
            // Returns the first day's record with its new record_id and the original file bytes;
            // create_date is the caller's value.
            return copyForData;
        }

        /// <summary>
        /// Finds one record_id for the date and removes it from both repositories. FirstOrDefault
        /// yields 0 when no row matches, which is treated as nothing to delete. Only the first
        /// matching id is removed, and the result is true on every path that returns.
        /// </summary>
        public bool DeleteAgendaForDate(DateTime refDate)
        {
            string query = string.Format(@"
					select record_id
					from company_store_target_daily_agenda
					where reference_date::date = '{0}';
			", refDate.ToString("yyyy-MM-dd"));

            // The lookup reads company_store_target_daily_agenda through the metadata repository.
            int record_id = dailyAgendaRepo.QueryContext<int>(query).FirstOrDefault();

            if (record_id == 0)
            {
                return true;
            }


            dailyAgendaRepo.Delete(new DailyAgendaRecord
            {
                record_id = record_id
            });

            dailyAgendaRepoData.Delete(new DailyAgendaRecord
            {
                record_id = record_id
            });

            return true;

        }


        



        /// <summary>
        /// Fetches both halves by record_id and returns null unless both exist, so a record missing
        /// its bytes is reported as not found.
        /// </summary>
        public DailyAgendaRecord GetDailyAgendaFile(int recordID)
        {
            DailyAgendaRecord data = dailyAgendaRepo.GetData("record_id=" + recordID).FirstOrDefault();
            DailyAgendaRecord data1 = dailyAgendaRepoData.GetData("record_id=" + recordID).FirstOrDefault();
            if (data == null || data1 == null)
            {
                return null;
            }

            return new DailyAgendaRecord
            {
                company_id = data.company_id,
                create_date = data.create_date,
                create_user = data.create_user,
                file_name = data.file_name,
                file_extension = data.file_extension,
                record_id = data.record_id,
                reference_date = data.reference_date,
                file_data = data1.file_data
            };

        }

        /// <summary>
        /// Matches reference_date against the local date from DateTime.Now, then loads the bytes by
        /// the record_id found. With no metadata row for today, it returns null.
        /// </summary>
        public DailyAgendaRecord GetDailyAgendaFile()
        {
            DateTime today = DateTime.Now;
            DailyAgendaRecord data = dailyAgendaRepo.GetData($"reference_date='{today.ToString("yyyy-MM-dd")}'").FirstOrDefault();
            if (data == null)
            {
                return null;
            }
            DailyAgendaRecord data1 = dailyAgendaRepoData.GetData($"record_id={data.record_id}").FirstOrDefault();

            return new DailyAgendaRecord
            {
                company_id = data.company_id,
                create_date = data.create_date,
                create_user = data.create_user,
                file_name = data.file_name,
                file_extension = data.file_extension,
                record_id = data.record_id,
                reference_date = data.reference_date,
                file_data = data1.file_data
            };

        }

        #endregion
    }
}
