/*
 * Binds CompanyEmployeeWorkingHours to the company_employee_working_hours entity, where each row
 * records an employee's action by date, type and time, along with a has_record flag and comments.
 * CompanyEmployeeWorkingHoursKo exposes the same class through KoObject under the name
 * "CompanyEmployeeWorkingHours".
 */
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;

using SELMELIN.POCOs.Helpers;
using SELMELIN.Utilities;
using SELMELIN.Utilities.Reporting;
using SELMELIN.POCOs.Knockout;

using Newtonsoft.Json;

namespace SELMELIN.POCOs.Company
{
    public class CompanyEmployeeWorkingHoursMap : EntityMap<CompanyEmployeeWorkingHours>
    {
       public CompanyEmployeeWorkingHoursMap()
        {
            EntityName = "company_employee_working_hours";
            // record_id is the read-only key, and unlike the store and no-work-day maps it sets no
            // OrderBy.
            Map(f => f.record_id).Column("record_id").Key().ReadOnly();
            Map(f => f.batch_id).Column("batch_id");
            Map(f => f.employee_code).Column("employee_code");
            // The action date, type and time are separate columns, so one action is spread across
            // three fields.
            Map(f => f.action_date).Column("action_date");
            Map(f => f.action_type).Column("action_type");
            Map(f => f.action_time).Column("action_time");
            Map(f => f.has_record).Column("has_record");
            Map(f => f.comments).Column("comments");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            AutoMap();
        }
    }
    
    public class CompanyEmployeeWorkingHoursKo : KoObject<CompanyEmployeeWorkingHours>
    {
    
        public CompanyEmployeeWorkingHoursKo()
        {
            // The object name repeats the class name as a string.
            ObjectName = "CompanyEmployeeWorkingHours";

            AutoMap();
        }
    }
    
}
