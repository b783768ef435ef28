/*
 * Stores and reads KPI scale items in scn_kpi_scale_item through the generic Dapper repository,
 * which takes the SQL templates below as overrides. Reads return only rows whose is_deleted flag
 * is false. The delete template only sets that flag, so rows stay in the table.
 * DuplicateKpiScaleItem builds on GetAllKpiManagementScaleItem: it loads one KPI's live items and
 * inserts each again under a new KPI id, stamped with the acting person and the current time.
 */
using System;
using BTInfra.Data.Dapper;
using SELMELIN.Data.Repositories.Interfaces;
using System.Linq;
using SELMELIN.POCOs.ScorecardsNew;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories
{
    public class KpiManagementScaleItemRepository : DapperRepository<KpiScaleItem>, IKpiManagementScaleItemRepository
    {
        public KpiManagementScaleItemRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public KpiManagementScaleItemRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql =>
            @"SELECT id, kpi_id, title, description, points, from_value, to_value, scale_type_id, point_incremental_ratio, upper_point_limit,
                        comment, company_id, create_user, last_user, create_date, last_update, is_deleted
						FROM scn_kpi_scale_item {where} {orderby}";


        public override string countSql =>
            @"SELECT count(id) FROM scn_kpi_scale_item {where} ";

        /// <summary>
        /// The id column is not in the insert list, so the database assigns it, and RETURNING hands
        /// back the stored row with that new key.
        /// </summary>
        public override string insertSql =>
            @"INSERT INTO scn_kpi_scale_item(kpi_id, title, description, points, from_value, to_value, scale_type_id, point_incremental_ratio, upper_point_limit, comment, company_id, create_user, last_user, create_date, last_update, is_deleted)
                            VALUES (:kpi_id, :title, :description, :points, :from_value, :to_value, :scale_type_id, :point_incremental_ratio, :upper_point_limit, :comment, :company_id, :create_user, :last_user, :create_date, :last_update, :is_deleted)
                            RETURNING id, kpi_id, title, description, points, from_value, to_value, scale_type_id, point_incremental_ratio, upper_point_limit, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";

        /// <summary>
        /// company_id, create_user and create_date are not in the SET list, so an update cannot
        /// move an item to another company or rewrite its creation stamps, whatever the object
        /// carries.
        /// </summary>
        public override string updateSql =>
            @"UPDATE scn_kpi_scale_item
							SET 
                                kpi_id = :kpi_id, 
                                title = :title, 
                                description = :description, 
                                points = :points, 
                                from_value = :from_value,
                                to_value = :to_value, 
                                scale_type_id = :scale_type_id, 
                                point_incremental_ratio = :point_incremental_ratio, 
                                upper_point_limit = :upper_point_limit,
                                comment = :comment,
                                last_user = :last_user,
                                last_update = :last_update,
                                is_deleted = :is_deleted
							WHERE id = :id
							RETURNING id, kpi_id, title, description, points, from_value, to_value, scale_type_id, point_incremental_ratio, upper_point_limit, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";

        /// <summary>
        /// Deletion is soft: the row keeps its data and only drops out of reads that filter on
        /// is_deleted = false.
        /// </summary>
        public override string deleteSql =>
                @"
                    UPDATE scn_kpi_scale_item SET is_deleted = true WHERE id = :id
                ";

        public List<KpiScaleItem> GetAllKpiManagementScaleItem(int company_id, int kpi_id, bool keepDbConnectionOpen = false)
        {
            try
            {
                // The ids are written into the SQL text as integers; with company_id 3 and kpi_id
                // 17 the filter becomes company_id = 3 AND kpi_id = 17 AND is_deleted = false.
                var query = $"SELECT * FROM scn_kpi_scale_item WHERE company_id = {company_id} AND kpi_id = {kpi_id} AND is_deleted = false";

                return QueryContext(query).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:KpiManagementScaleItemRepository:GetAllKpiManagementScaleItem", $"KPI ID: {kpi_id} |CompanyID: {company_id}");
                // A failed query gives null, while an empty list means the KPI has no live items.
                return null;
            }
        }

        public bool DuplicateKpiScaleItem(int old_kpi_id, int new_kpi_id, int company_id, int person_id)
        {
            try
            {
                // If the read fails it returns null, the foreach below then throws, and the catch
                // turns that into a false result.
                var scale_items = GetAllKpiManagementScaleItem(company_id, old_kpi_id, false);

                foreach(KpiScaleItem scale_item in scale_items)
                {
                    // The loaded object is reused as the copy; every other column, including
                    // company, title, points and value range, goes to the insert unchanged.
                    scale_item.id = 0;
                    scale_item.kpi_id = new_kpi_id;

                    scale_item.create_user = person_id;
                    scale_item.create_date = DateTime.Now;
                    scale_item.last_user = person_id;
                    scale_item.last_update = DateTime.Now;

                    // Items are inserted one at a time, so a failure part way leaves the earlier
                    // copies in place and still returns false.
                    Insert(scale_item);
                }

                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:KpiManagementRepository:DuplicateScaleItem", $"CompanyID: {company_id}");
                return false;
            }
        }
    }
}
