/*
 * Stores custom per-ticket parameter values in company_ticket_params: ten slots each of text,
 * decimal, int, master list and datetime. It also stores the per-company settings that say which
 * slots are in use. The overridden SQL properties are the templates used by the inherited
 * repository operations, such as Find and Update. Reads and saves first call
 * GetActiveTicketParamSettings. That method filters settings by active flag, privacy and company,
 * then hands the list to the role visibility repository. A slot is shown or written only when a
 * matching setting remains in that list. Values are copied by reflection on property names, so
 * those names must equal the param_column values.
 */
using System.Collections.Generic;
using System.Linq;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Tickets;
using SELMELIN.Utilities;
using SELMELIN.Data.Repositories.Classes;
using System.Reflection;
using SELMELIN.POCOs;
using Dapper;

namespace SELMELIN.Data
{
    public class TicketParamsRepository : DapperRepository<TicketParams>
    {
        /// <summary>
        /// Both constructors create this from the same connection source as the repository itself.
        /// The second constructor shares the given DapperContext.
        /// </summary>
        public TicketParamRoleVisibleRepository ticketParamRoleVisibleRepo;

        public TicketParamsRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
            // An empty key column is passed to the role visibility repository.
            ticketParamRoleVisibleRepo = new TicketParamRoleVisibleRepository(connstr, providerName, "");
        }

        public TicketParamsRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
            ticketParamRoleVisibleRepo = new TicketParamRoleVisibleRepository(ctx, "");
        }

        /// <summary>
        /// Every column is listed by name. Adding a slot means editing this list, insertSql,
        /// updateSql, their RETURNING lists and the history insert in InsertHistoryParamsRecord.
        /// {where} and {orderby} are placeholders in the template.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT	ticket_id,
                                text_parametre_1,text_parametre_2 ,text_parametre_3,text_parametre_4,text_parametre_5,
                                        text_parametre_6,text_parametre_7,text_parametre_8,text_parametre_9,text_parametre_10,
                                decimal_parametre_1,decimal_parametre_2 ,decimal_parametre_3,decimal_parametre_4,
                                        decimal_parametre_5,decimal_parametre_6,decimal_parametre_7,decimal_parametre_8,decimal_parametre_9,decimal_parametre_10,
                                int_parametre_1,int_parametre_2 ,int_parametre_3,int_parametre_4,
                                        int_parametre_5,int_parametre_6,int_parametre_7,int_parametre_8,int_parametre_9,int_parametre_10,
                                master_list_parametre_1,master_list_parametre_2 ,master_list_parametre_3,master_list_parametre_4,
                                        master_list_parametre_5,master_list_parametre_6,master_list_parametre_7,master_list_parametre_8,master_list_parametre_9,master_list_parametre_10,             
                                datetime_parametre_1,datetime_parametre_2 ,datetime_parametre_3,datetime_parametre_4,
                                        datetime_parametre_5,datetime_parametre_6,datetime_parametre_7,datetime_parametre_8,datetime_parametre_9,datetime_parametre_10,           
                                create_date,create_user,last_update,last_user,company_id
                        FROM company_ticket_params {where}  {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                // Counts with the same {where} placeholder as selectSql, so a count and a listing
                // can share one filter.
                return @"SELECT count(ticket_id) FROM company_ticket_params {where};";
            }
        }
        /// <summary>
        /// create_date and last_update come from now() on the server, so any values set on the
        /// object for them are ignored. RETURNING hands back the stored row, including those server
        /// timestamps.
        /// </summary>
        public override string insertSql
        {
            get
            {
                return @"INSERT INTO company_ticket_params(ticket_id,
                                text_parametre_1,text_parametre_2 ,text_parametre_3,text_parametre_4,text_parametre_5,
                                        text_parametre_6,text_parametre_7,text_parametre_8,text_parametre_9,text_parametre_10,
                                decimal_parametre_1,decimal_parametre_2 ,decimal_parametre_3,decimal_parametre_4,
                                        decimal_parametre_5,decimal_parametre_6,decimal_parametre_7,decimal_parametre_8,decimal_parametre_9,decimal_parametre_10,
                                int_parametre_1,int_parametre_2 ,int_parametre_3,int_parametre_4,
                                        int_parametre_5,int_parametre_6,int_parametre_7,int_parametre_8,int_parametre_9,int_parametre_10,
                                master_list_parametre_1,master_list_parametre_2 ,master_list_parametre_3,master_list_parametre_4,
                                        master_list_parametre_5,master_list_parametre_6,master_list_parametre_7,master_list_parametre_8,master_list_parametre_9,master_list_parametre_10,             
                                datetime_parametre_1,datetime_parametre_2 ,datetime_parametre_3,datetime_parametre_4,
                                        datetime_parametre_5,datetime_parametre_6,datetime_parametre_7,datetime_parametre_8,datetime_parametre_9,datetime_parametre_10,           
                                create_date,create_user,last_update,last_user,company_id)
						VALUES ( :ticket_id,
                                :text_parametre_1,:text_parametre_2 ,:text_parametre_3,:text_parametre_4,:text_parametre_5,
                                        :text_parametre_6,:text_parametre_7,:text_parametre_8,:text_parametre_9,:text_parametre_10,
                                :decimal_parametre_1,:decimal_parametre_2 ,:decimal_parametre_3,:decimal_parametre_4,
                                        :decimal_parametre_5,:decimal_parametre_6,:decimal_parametre_7,:decimal_parametre_8,:decimal_parametre_9,:decimal_parametre_10,
                                :int_parametre_1,:int_parametre_2 ,:int_parametre_3,:int_parametre_4,
                                        :int_parametre_5,:int_parametre_6,:int_parametre_7,:int_parametre_8,:int_parametre_9,:int_parametre_10,
                                :master_list_parametre_1,:master_list_parametre_2 ,:master_list_parametre_3,:master_list_parametre_4,
                                        :master_list_parametre_5,:master_list_parametre_6,:master_list_parametre_7,:master_list_parametre_8,:master_list_parametre_9,:master_list_parametre_10,           
                                :datetime_parametre_1,:datetime_parametre_2 ,:datetime_parametre_3,:datetime_parametre_4,
                                        :datetime_parametre_5,:datetime_parametre_6,:datetime_parametre_7,:datetime_parametre_8,:datetime_parametre_9,:datetime_parametre_10,
                                now(), :create_user, now(), :last_user, :company_id)
                        RETURNING ticket_id,
                                text_parametre_1,text_parametre_2 ,text_parametre_3,text_parametre_4,text_parametre_5,
                                        text_parametre_6,text_parametre_7,text_parametre_8,text_parametre_9,text_parametre_10,
                                decimal_parametre_1,decimal_parametre_2 ,decimal_parametre_3,decimal_parametre_4,
                                        decimal_parametre_5,decimal_parametre_6,decimal_parametre_7,decimal_parametre_8,decimal_parametre_9,decimal_parametre_10,
                                int_parametre_1,int_parametre_2 ,int_parametre_3,int_parametre_4,
                                        int_parametre_5,int_parametre_6,int_parametre_7,int_parametre_8,int_parametre_9,int_parametre_10,
                                master_list_parametre_1,master_list_parametre_2 ,master_list_parametre_3,master_list_parametre_4,
                                        master_list_parametre_5,master_list_parametre_6,master_list_parametre_7,master_list_parametre_8,master_list_parametre_9,master_list_parametre_10,             
                                datetime_parametre_1,datetime_parametre_2 ,datetime_parametre_3,datetime_parametre_4,
                                        datetime_parametre_5,datetime_parametre_6,datetime_parametre_7,datetime_parametre_8,datetime_parametre_9,datetime_parametre_10,           
                                create_date,create_user,last_update,last_user,company_id;";
            }
        }

        /// <summary>
        /// Matches on ticket_id only. create_date, create_user and company_id are never changed by
        /// an update. last_update is reset with now(). Every slot is written, so a slot left null
        /// on the object is stored as null.
        /// </summary>
        public override string updateSql
        {
            get
            {
                return @"UPDATE company_ticket_params
                            SET 
                                text_parametre_1=:text_parametre_1,text_parametre_2=:text_parametre_2,text_parametre_3=:text_parametre_3,text_parametre_4=:text_parametre_4,text_parametre_5=:text_parametre_5,
                                        text_parametre_6=:text_parametre_6,text_parametre_7=:text_parametre_7,text_parametre_8=:text_parametre_8,text_parametre_9=:text_parametre_9,text_parametre_10=:text_parametre_10,
                               decimal_parametre_1=:decimal_parametre_1,decimal_parametre_2=:decimal_parametre_2,decimal_parametre_3=:decimal_parametre_3,decimal_parametre_4=:decimal_parametre_4,decimal_parametre_5=:decimal_parametre_5,
                                        decimal_parametre_6=:decimal_parametre_6,decimal_parametre_7=:decimal_parametre_7,decimal_parametre_8=:decimal_parametre_8,decimal_parametre_9=:decimal_parametre_9,decimal_parametre_10=:decimal_parametre_10,
                                int_parametre_1=:int_parametre_1,int_parametre_2=:int_parametre_2,int_parametre_3=:int_parametre_3,int_parametre_4=:int_parametre_4,int_parametre_5=:int_parametre_5,
                                        int_parametre_6=:int_parametre_6,int_parametre_7=:int_parametre_7,int_parametre_8=:int_parametre_8,int_parametre_9=:int_parametre_9,int_parametre_10=:int_parametre_10,
                                master_list_parametre_1=:master_list_parametre_1,master_list_parametre_2=:master_list_parametre_2,master_list_parametre_3=:master_list_parametre_3,master_list_parametre_4=:master_list_parametre_4,master_list_parametre_5=:master_list_parametre_5,
                                        master_list_parametre_6=:master_list_parametre_6,master_list_parametre_7=:master_list_parametre_7,master_list_parametre_8=:master_list_parametre_8,master_list_parametre_9=:master_list_parametre_9,master_list_parametre_10=:master_list_parametre_10,            
                                datetime_parametre_1=:datetime_parametre_1,datetime_parametre_2=:datetime_parametre_2,datetime_parametre_3=:datetime_parametre_3,datetime_parametre_4=:datetime_parametre_4,datetime_parametre_5=:datetime_parametre_5,
                                        datetime_parametre_6=:datetime_parametre_6,datetime_parametre_7=:datetime_parametre_7,datetime_parametre_8=:datetime_parametre_8,datetime_parametre_9=:datetime_parametre_9,datetime_parametre_10=:datetime_parametre_10,          
                                last_update= now(),last_user=:last_user
                         WHERE ticket_id=:ticket_id
                            RETURNING ticket_id,
                                text_parametre_1,text_parametre_2 ,text_parametre_3,text_parametre_4,text_parametre_5,
                                        text_parametre_6,text_parametre_7,text_parametre_8,text_parametre_9,text_parametre_10,
                                decimal_parametre_1,decimal_parametre_2 ,decimal_parametre_3,decimal_parametre_4,
                                        decimal_parametre_5,decimal_parametre_6,decimal_parametre_7,decimal_parametre_8,decimal_parametre_9,decimal_parametre_10,
                                int_parametre_1,int_parametre_2 ,int_parametre_3,int_parametre_4,
                                        int_parametre_5,int_parametre_6,int_parametre_7,int_parametre_8,int_parametre_9,int_parametre_10,
                                master_list_parametre_1,master_list_parametre_2 ,master_list_parametre_3,master_list_parametre_4,
                                        master_list_parametre_5,master_list_parametre_6,master_list_parametre_7,master_list_parametre_8,master_list_parametre_9,master_list_parametre_10,             
                                datetime_parametre_1,datetime_parametre_2 ,datetime_parametre_3,datetime_parametre_4,
                                        datetime_parametre_5,datetime_parametre_6,datetime_parametre_7,datetime_parametre_8,datetime_parametre_9,datetime_parametre_10,           
                                create_date,create_user,last_update,last_user,company_id;";
            }
        }
        public override string deleteSql
        {
            get
            {
                // Deletes the single row whose ticket_id matches.
                return "DELETE FROM company_ticket_params WHERE ticket_id=:ticket_id;";
            }
        }

        /// <summary>
        /// Inserts a snapshot of a ticket's parameters into the history table and returns the
        /// inserted row, read back through RETURNING *. Unlike insertSql, text slots go through
        /// NullableStringQueryField, so blank text is stored as NULL. Other slot types pass through
        /// unchanged. Both timestamps come from now().
        /// </summary>
        public TicketHistoryParamsRecord InsertHistoryParamsRecord(TicketParams data)
        {
            string sql =
                @"INSERT INTO company_ticket_params_history_record(ticket_id,
                                            text_parametre_1,text_parametre_2 ,text_parametre_3,text_parametre_4,text_parametre_5,
                                                    text_parametre_6,text_parametre_7,text_parametre_8,text_parametre_9,text_parametre_10,
                                            decimal_parametre_1,decimal_parametre_2 ,decimal_parametre_3,decimal_parametre_4,
                                                    decimal_parametre_5,decimal_parametre_6,decimal_parametre_7,decimal_parametre_8,decimal_parametre_9,decimal_parametre_10,
                                            int_parametre_1,int_parametre_2 ,int_parametre_3,int_parametre_4,
                                                    int_parametre_5,int_parametre_6,int_parametre_7,int_parametre_8,int_parametre_9,int_parametre_10,
                                            master_list_parametre_1,master_list_parametre_2 ,master_list_parametre_3,master_list_parametre_4,
                                                    master_list_parametre_5,master_list_parametre_6,master_list_parametre_7,master_list_parametre_8,master_list_parametre_9,master_list_parametre_10,             
                                            datetime_parametre_1,datetime_parametre_2 ,datetime_parametre_3,datetime_parametre_4,
                                                    datetime_parametre_5,datetime_parametre_6,datetime_parametre_7,datetime_parametre_8,datetime_parametre_9,datetime_parametre_10,           
                                            create_date,create_user,last_update,last_user,company_id)
						                    VALUES (:ticket_id,
                                                :text_parametre_1,:text_parametre_2,:text_parametre_3,:text_parametre_4,:text_parametre_5,
                                                        :text_parametre_6,:text_parametre_7,:text_parametre_8,:text_parametre_9,:text_parametre_10,
                                                :decimal_parametre_1,:decimal_parametre_2,:decimal_parametre_3,:decimal_parametre_4,:decimal_parametre_5,
                                                        :decimal_parametre_6,:decimal_parametre_7,:decimal_parametre_8,:decimal_parametre_9,:decimal_parametre_10,
                                                :int_parametre_1,:int_parametre_2,:int_parametre_3,:int_parametre_4,:int_parametre_5,
                                                        :int_parametre_6,:int_parametre_7,:int_parametre_8,:int_parametre_9,:int_parametre_10,
                                                :master_list_parametre_1,:master_list_parametre_2,:master_list_parametre_3,:master_list_parametre_4,:master_list_parametre_5,
                                                        :master_list_parametre_6,:master_list_parametre_7,:master_list_parametre_8,:master_list_parametre_9,:master_list_parametre_10,
                                                :datetime_parametre_1,:datetime_parametre_2,:datetime_parametre_3,:datetime_parametre_4,:datetime_parametre_5,
                                                        :datetime_parametre_6,:datetime_parametre_7,:datetime_parametre_8,:datetime_parametre_9,:datetime_parametre_10,
                                                now(), :create_user, now(), :last_user,:company_id) RETURNING * ;";

            // Each member name must equal a :placeholder in the SQL above. Members written as
            // data.x take the name x. Example: text_parametre_1 = "   " is sent as NULL, while
            // "abc" is sent as "abc".
            var parameters = new
            {
                data.ticket_id,
                text_parametre_1 = NullableStringQueryField(data.text_parametre_1), text_parametre_2 = NullableStringQueryField(data.text_parametre_2),
                        text_parametre_3 = NullableStringQueryField(data.text_parametre_3), text_parametre_4 = NullableStringQueryField(data.text_parametre_4),
                        text_parametre_5 = NullableStringQueryField(data.text_parametre_5), text_parametre_6 = NullableStringQueryField(data.text_parametre_6),
                        text_parametre_7 = NullableStringQueryField(data.text_parametre_7), text_parametre_8 = NullableStringQueryField(data.text_parametre_8),
                        text_parametre_9 = NullableStringQueryField(data.text_parametre_9), text_parametre_10 = NullableStringQueryField(data.text_parametre_10),
                data.decimal_parametre_1, data.decimal_parametre_2, data.decimal_parametre_3, data.decimal_parametre_4, data.decimal_parametre_5,
                        data.decimal_parametre_6, data.decimal_parametre_7, data.decimal_parametre_8, data.decimal_parametre_9, data.decimal_parametre_10,
                data.int_parametre_1, data.int_parametre_2, data.int_parametre_3, data.int_parametre_4, data.int_parametre_5,
                        data.int_parametre_6, data.int_parametre_7, data.int_parametre_8, data.int_parametre_9, data.int_parametre_10,
                data.master_list_parametre_1, data.master_list_parametre_2, data.master_list_parametre_3, data.master_list_parametre_4, data.master_list_parametre_5,
                        data.master_list_parametre_6, data.master_list_parametre_7, data.master_list_parametre_8, data.master_list_parametre_9, data.master_list_parametre_10,
                data.datetime_parametre_1, data.datetime_parametre_2, data.datetime_parametre_3, data.datetime_parametre_4, data.datetime_parametre_5,
                        data.datetime_parametre_6, data.datetime_parametre_7, data.datetime_parametre_8, data.datetime_parametre_9, data.datetime_parametre_10,
                data.create_user, data.last_user, data.company_id
            };
            // RETURNING * yields the one inserted row, which FirstOrDefault maps to the history
            // record type.
            return context.conn.Query<TicketHistoryParamsRecord>(sql, parameters).FirstOrDefault();
        }

        /// <summary>
        /// Reads one ticket's parameter view row, limited to the caller's company. A ticket from
        /// another company therefore yields null. Without privateAccess, slots that have no visible
        /// setting are cleared before the row is returned.
        /// </summary>
        public TicketParamsDetail GetTicketParamDetail(int ticket_id, int personID, int companyID, bool privateAccess)
        {
            // ticket_id and companyID are formatted directly into the SQL text as integers.
            string sql = string.Format(
                @"SELECT * FROM company_ticket_params_view WHERE ticket_id = {0} AND company_id = {1};",
                    ticket_id, companyID);

            // data is null when no row matches. The reflection below is skipped in that case.
            var data = QueryContext<TicketParamsDetail>(sql).FirstOrDefault();

            // The settings are loaded even when no row was found. Without privateAccess this list
            // holds only non-private settings, so every private slot is cleared in the loop below.
            var ticketParamsSettings = this.GetActiveTicketParamSettings(personID, companyID, privateAccess);
            if (!privateAccess && data != null)
            {
                // Example: a property master_list_title_2 is checked against the param_column
                // master_list_parametre_2. If no setting in the list has that column, both the
                // title and master_list_parametre_2 become null. ticket_id and company_id contain
                // neither marker and are kept.
                PropertyInfo[] propInfos = data.GetType().GetProperties();
                foreach (var propInfo in propInfos)
                {
                    // A property is cleared only when it is a parameter slot, or a master list slot's
                    // title, and its slot has no active setting visible to the caller.
                    if (!ticketParamsSettings.Any(x => x.param_column == propInfo.Name.Replace("_title_", "_parametre_")) && (propInfo.Name.Contains("_parametre_") || propInfo.Name.Contains("_title_")))
                    {
                        propInfo.SetValue(data, null);
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Loads the stored row for the ticket and copies onto it only the incoming properties that
        /// have a setting of the requested privacy. It then writes the row back. is_private with
        /// privateActionAccess writes private slots. is_private false writes public slots.
        /// is_private without access writes nothing and returns the loaded row unchanged.
        /// </summary>
        public TicketParams SaveTicketCustomParams(TicketParams parametres, bool is_private, int personID, int companyID, bool privateActionAccess)
        {
            // The stored row is the base. Slots not copied below keep their stored values.
            var parametre = Find(parametres.ticket_id);
            // When privateActionAccess is false, this list already excludes private settings.
            var ticketParamsSettings = this.GetActiveTicketParamSettings(personID, companyID, privateActionAccess);

            // Example: the incoming object has text_parametre_1 and text_parametre_2 set, but only
            // text_parametre_1 has a private setting in the list. Only that slot is copied, and
            // text_parametre_2 keeps its stored value.
            if (is_private & privateActionAccess)
            {
                var privateTicketParamsSettings = ticketParamsSettings.Where(x => x.is_private);
                PropertyInfo[] propInfos = parametres.GetType().GetProperties();
                foreach (var propInfo in propInfos)
                {
                    if (privateTicketParamsSettings.Any(
                            x => x.param_column == propInfo.Name && x.is_private))
                    {
                        // Finds the property with the same name on the loaded object. The incoming
                        // value is copied even when it is null, which overwrites the stored value.
                        parametre.GetType().GetProperties()
                        .Where(x => x.Name == propInfo.Name)
                        .FirstOrDefault()
                            .SetValue(parametre, propInfo.GetValue(parametres));
                    }
                }
                // Update writes every slot of the loaded object. Uncopied slots are written back
                // with the values Find returned.
                Update(parametre);
            }
            else if (!is_private)
            {
                // Public branch: the same copy runs, limited to settings with is_private false.
                var publicTicketParamsSettings = ticketParamsSettings.Where(x => !x.is_private);

                PropertyInfo[] propInfos = parametres.GetType().GetProperties();
                foreach (var propInfo in propInfos)
                {
                    if (publicTicketParamsSettings.Any(
                            x => x.param_column == propInfo.Name && !x.is_private))
                    {
                        // The same by-name copy as in the private branch. A null incoming value
                        // clears the stored one.
                        parametre.GetType().GetProperties()
                        .Where(x => x.Name == propInfo.Name)
                        .FirstOrDefault()
                            .SetValue(parametre, propInfo.GetValue(parametres));

                    }
                }
                Update(parametre);
            }
            // Returns the object loaded by Find with the copied values, not a row reread after the
            // update.
            return parametre;
        }

        /// <summary>
        /// Returns every setting of the company, active or not, ordered by param_id. It applies no
        /// privacy or role filtering, unlike GetActiveTicketParamSettings.
        /// </summary>
        public List<TicketParamSettings> GetTicketParamSettings(int companyID)
        {
            string sql = string.Format(@"SELECT * FROM company_ticket_param_settings WHERE company_id = {0} ORDER BY param_id ASC;"
                , companyID);

            return QueryContext<TicketParamSettings>(sql).ToList();
        }

        /// <summary>
        /// Returns active settings for the company ordered by param_type, and includes private ones
        /// only with privateAccess. When FromCreateTicket is true, it adds "AND
        /// visible_during_create_ticket = True", using bool.ToString. When false, it adds no
        /// condition at all rather than "= False".
        /// </summary>
        public List<TicketParamSettings> GetActiveTicketParamSettings(int personIdD, int companyID, bool privateAccess, bool FromCreateTicket = false)
        {
            string sql = string.Empty;
            if (privateAccess)
            {
                sql = string.Format(@"SELECT 
                                            * 
                                        FROM company_ticket_param_settings 
                                        WHERE active=true 
                                        AND company_id = {0}
                                        {1}
                                        ORDER BY param_type ASC;"
                    , companyID, (FromCreateTicket ? "AND visible_during_create_ticket = " + FromCreateTicket.ToString() : ""));
            }
            else
            {
                // Same query as the branch above plus is_private=false, so callers without private
                // access never receive private settings.
                sql = string.Format(@"SELECT 
                                            * 
                                        FROM company_ticket_param_settings  
                                        WHERE active=true 
                                        AND is_private=false 
                                        AND company_id = {0}
                                        {1}
                                        ORDER BY param_type ASC;"
                    , companyID, (FromCreateTicket ? "AND visible_during_create_ticket = " + FromCreateTicket.ToString() : ""));
            }

            // companyID and the create-ticket condition are formatted into the SQL text before it
            // runs.
            List<TicketParamSettings> ticketParamSettings = QueryContext<TicketParamSettings>(sql).ToList();

            // The list is passed to the role repository and then returned as the same object.
            // Whatever that call does to the list in place is what callers receive.
            ticketParamRoleVisibleRepo.DecideWhatParamsToShowBasedOnPersonRole(ticketParamSettings, personIdD, companyID);

            return ticketParamSettings;
        }


        /// <summary>
        /// param_id 0 means insert, any other value means update. An insert stores defaults:
        /// inactive, list_id 0, not private, not mandatory and not visible during ticket creation.
        /// personID is recorded as both create and last user. An update changes only the editable
        /// fields, so param_name, param_column and param_type stay fixed after creation.
        /// </summary>
        public TicketParamSettings UpsertTicketParamSetting(TicketParamSettings data, int personID, int companyID)
        {
            string sql = string.Empty;
            object parameters;
            if (data.param_id == 0)
            {
                sql =
                   @"INSERT INTO company_ticket_param_settings(param_name,description,active,param_column,title,list_id,param_type,is_private,create_date,create_user,last_update,last_user,company_id,is_mandatory,visible_during_create_ticket)
						VALUES ( :param_name, :description, false, :param_column, :title, 0, :param_type, false, now(), :person_id, now(), :person_id, :company_id, false, false)
                        RETURNING *;";
                // Only the fields the insert uses are sent. The incoming active, list_id and
                // privacy flags are ignored on insert.
                parameters = new { data.param_name, data.description, data.param_column, data.title, data.param_type, person_id = personID, company_id = companyID };
            }
            else
            {
                sql =
               @"UPDATE company_ticket_param_settings 
                            SET
                            title=:title,
                            list_id=:list_id,
                            description=:description,
                            active=:active,
                            is_private=:is_private,
                            is_mandatory=:is_mandatory,
                            visible_during_create_ticket=:visible_during_create_ticket,
                            last_user=:person_id,
                            last_update=now()
                         WHERE param_id=:param_id AND company_id=:company_id
                            RETURNING *;";
                // The update matches on param_id within the caller's company.
                parameters = new { data.title, data.list_id, data.description, data.active, data.is_private, data.is_mandatory, data.visible_during_create_ticket, person_id = personID, data.param_id, company_id = companyID };
            }

            // RETURNING * gives back the stored row. If an update matches no param_id within
            // companyID, no row comes back and the result is null.
            return context.conn.Query<TicketParamSettings>(sql, parameters).FirstOrDefault();
        }

        /// <summary>
        /// Turns null, empty or whitespace-only text into null, and returns any other string as
        /// given, untrimmed. Example: " a " stays " a ".
        /// </summary>
        private string NullableStringQueryField(string data)
        {
            if (string.IsNullOrWhiteSpace(data))
            {
                return null;
            }

            return data;
        }
    }
}
