/*
 * Reads and writes per-company app configuration rows in app_configuration_settings through the
 * Dapper base repository, which works from the SQL templates given by the overridden properties.
 * UpsertAppConfigurationSettings stamps audit fields on the detail object, copies it into the
 * storage model, runs the base Insert or Update and wraps the returned row back into a detail.
 * DeleteappConfigurationSettings marks a row as deleted instead of removing it.
 * UpdateappConfiguration, GetEntries and GetDefaultConfiguration build their SQL by hand and run
 * it through ExecuteQuery or QueryContext.
 */
using System;
using System.Linq;
using SELMELIN.POCOs.AppConfiguration;

namespace SELMELIN.Data.Repositories.Classes.AppConfiguration
{
    /// <summary>
    /// Per-company app branding: colours, fonts, logo, icons and tab names, plus push sender
    /// settings. The active flag marks the configuration in use.
    /// </summary>
    public class AppConfigurationRepository : BTInfra.Data.Dapper.DapperRepository<AppConfigurationSettings>
    {
        public AppConfigurationRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public AppConfigurationRepository(BTInfra.Data.Dapper.DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // The template has no is_deleted filter, so soft-deleted rows come back unless the
                // caller's where clause excludes them.
                return @"SELECT	* FROM app_configuration_settings {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM app_configuration_settings {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update come from now() in the database, so the DateTime.Now
                // values set in the upsert are not stored. is_deleted and active are taken from
                // the model as given.
                return @"INSERT INTO app_configuration_settings(colour,font,logo,create_date,create_user,last_update,last_user,company_id,is_deleted,app_display_name,bottom_tab_icon,bottom_tab_names,server_key,sender_id,app_icon,active,min_favorite_pharmacy)
						VALUES (:colour,:font,:logo,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:app_display_name,:bottom_tab_icon,:bottom_tab_names,:server_key,:sender_id,:app_icon,:active,:min_favorite_pharmacy)
                        RETURNING id,colour,font,logo,create_date,create_user,last_update,last_user,company_id,is_deleted,app_display_name,bottom_tab_icon,bottom_tab_names,server_key,sender_id,app_icon,active,min_favorite_pharmacy;";
            }
        }

        /// <summary>
        /// create_date, create_user, company_id and is_deleted are not in the SET list, so an
        /// update keeps the stored owner and creation data and cannot restore a deleted row.
        /// </summary>
        public override string updateSql
        {
            get
            {
                // RETURNING lists every column, so the detail returned from an update is complete.
                return @"UPDATE app_configuration_settings 
                            SET 
                                colour=:colour,
                                font=:font,
                                logo=:logo,
                                last_update=:last_update,
                                last_user=:last_user,
                                app_display_name=:app_display_name,
                                bottom_tab_icon=:bottom_tab_icon,
                                bottom_tab_names=:bottom_tab_names,
                                server_key=:server_key,
                                sender_id=:sender_id,
                                app_icon=:app_icon,
                                active=:active,
                                min_favorite_pharmacy=:min_favorite_pharmacy
                         WHERE id=:id
                            RETURNING id,colour,font,logo,create_date,create_user,last_update,last_user,company_id,is_deleted,app_display_name,bottom_tab_icon,bottom_tab_names,server_key,sender_id,app_icon,active,min_favorite_pharmacy;";
            }
        }

        public override string deleteSql
        {
            get
            {
                // The base delete removes the row. DeleteappConfigurationSettings below only sets
                // is_deleted instead.
                return "DELETE FROM app_configuration_settings WHERE id=:id;";
            }
        }

        public AppConfigurationSettingsDetail UpsertAppConfigurationSettings(AppConfigurationSettingsDetail data, int personID, int companyID)
        {
            AppConfigurationSettings resultModel = new AppConfigurationSettings();

            // An id of 0 inserts a new configuration for companyID. Otherwise the row with that id
            // is updated.
            if (data.id == 0) // to check insert/update
            {
                // On insert, the company and the creation audit fields always come from the
                // arguments, not from the caller's data, and the row starts undeleted.
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;

                resultModel = new AppConfigurationSettings(data);
                resultModel = base.Insert(resultModel);
            }
            else
            {
                // Only the edit audit fields are stamped here. companyID is not read in this
                // branch, and the stored company_id is kept because the update does not set it.
                data.last_update = DateTime.Now;
                data.last_user = personID;

                resultModel = new AppConfigurationSettings(data);
                resultModel = base.Update(resultModel);
            }

            // The row returned by the base call carries the database values, including the now()
            // timestamps on insert.
            return new AppConfigurationSettingsDetail(resultModel);
        }

        /// <summary>
        /// Soft-deletes by id. With id 7 it runs "UPDATE ... SET is_deleted = true WHERE id = 7".
        /// An id of 0 runs no query. The id is returned as given, whether or not a row matched.
        /// </summary>
        public int DeleteappConfigurationSettings(int id)
        {
            string query = string.Empty;
            if (id != 0)
            {
                query = string.Format("UPDATE app_configuration_settings SET is_deleted = true WHERE id = {0};", id);
                ExecuteQuery(query);
            }

            return id;
        }
        /// <summary>
        /// Clears active on every configuration created by this user, not by company. Call it
        /// before saving a new active one so only one stays active.
        /// </summary>
        public int UpdateappConfiguration(int create_user)
        {
            string query = string.Empty;
            // A create_user of 0 runs no query and returns 0.
            if (create_user != 0)
            {
                query = string.Format("UPDATE app_configuration_settings SET active = false WHERE create_user = {0};", create_user);
                ExecuteQuery(query);
            }

            return create_user;
        }

        /// <summary>
        /// Returns an empty detail object for an id of 0 or below, and null when no row has that
        /// id. The query filters by id only, so companyID has no effect and deleted rows are
        /// returned too.
        /// </summary>
        public AppConfigurationSettingsDetail GetEntries(int id, int companyID)
        { 
            try
            {
                AppConfigurationSettingsDetail entries = new AppConfigurationSettingsDetail();
                if (id > 0)
                {
                    string query = @"SELECT c.* FROM app_configuration_settings c WHERE id = " + id + "";
                    entries = QueryContext<AppConfigurationSettingsDetail>(query).FirstOrDefault();
                }
                return entries;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:SmartControlRuleRepository:GetRule", "id: " + id);
                return null;
            }

        }

        /// <summary>
        /// Picks the first live, active row for the company. If several are active, which one is
        /// returned is not fixed. It returns null when none match or on error, and an empty object
        /// for companyID 0 or below.
        /// </summary>
        public AppConfigurationSettingsDetail GetDefaultConfiguration(int companyID)
        {
            try
            {
                AppConfigurationSettingsDetail config = new AppConfigurationSettingsDetail();
                if (companyID > 0)
                {
                    string query = $"SELECT * FROM app_configuration_settings WHERE company_id = {companyID} AND is_deleted = false AND active = true;";
                    config = QueryContext<AppConfigurationSettingsDetail>(query).FirstOrDefault();
                }
                return config;
            }
            catch (Exception ex)
            {
                // The company id is logged with the message. Returning null here means the same as
                // finding no active configuration.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:AppConfigurationRepository:GetDefaultConfiguration", $"Company ID: {companyID}");
                return null;
            }

        }
    }
}
