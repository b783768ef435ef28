/*
 * Describes mobile devices registered to company users through three pieces. A stored record is
 * bound to the company_user_mobile_devices table. A wider search record adds the person's name,
 * username and employee code and is read from companyusersmobiledevicessearch with no key
 * declared. A Knockout view-model class for search rows injects JavaScript that turns imei, phone
 * and mobile into required observables. Their errors appear only after a save has been tried on
 * the row or on the whole parent list.
 */
using System;
using System.Data.Common;
using System.Linq.Expressions;
using Binarytree.Data.Mapping;
using Newtonsoft.Json;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;


namespace SELMELIN.POCOs
{
    public class CompanyUsersMobileDevices
    {
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public string mobile { get; set; }
        public string phone { get; set; }
        public string imei { get; set; }
        public int person_id { get; set; }
        public string comments { get; set; }
        public bool is_active { get; set; }
        /// <summary>
        /// table_id is both attributed [PrimaryKey] here and marked Key().ReadOnly() in the map
        /// below.
        /// </summary>
        [PrimaryKey]
        public int table_id { get; set; }
        public int company_id { get; set; }

    }

    public class CompanyUsersMobileDevicesMap : EntityMap<CompanyUsersMobileDevices>
    {
        public CompanyUsersMobileDevicesMap()
        {
            EntityName = "company_user_mobile_devices";

            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.mobile).Column("mobile");
            Map(f => f.phone).Column("phone");
            Map(f => f.imei).Column("imei");
            Map(f => f.person_id).Column("person_id");
            Map(f => f.comments).Column("comments");
            Map(f => f.is_active).Column("is_active");
            Map(f => f.table_id).Column("table_id").Key().ReadOnly();
            Map(f => f.company_id).Column("company_id");
            AutoMap();
        }
    }

    public class CompanyUsersMobileDevicesSearch
    {
        public int table_id { get; set; }
        public int person_id { get; set; }
        public string first_name { get; set; }
        public int company_id { get; set; }
        public string last_name { get; set; }
        public string username { get; set; }
        /// <summary>
        /// employee_code is an int here, while CompanyPersons holds it as a string, so a code that
        /// is not numeric has no int form in this record.
        /// </summary>
        public int employee_code { get; set; }
        public string mobile { get; set; }
        public string phone { get; set; }
        public string imei { get; set; }
        public string comments { get; set; }
        public bool is_active { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
    }

    public class CompanyUsersMobileDevicesSearchMap : EntityMap<CompanyUsersMobileDevicesSearch>
    {
        public CompanyUsersMobileDevicesSearchMap()
        {
            EntityName = "companyusersmobiledevicessearch";

            Map(f => f.table_id).Column("table_id");
            Map(f => f.person_id).Column("person_id");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.first_name).Column("first_name");
            Map(f => f.last_name).Column("last_name");
            Map(f => f.username).Column("username");
            Map(f => f.employee_code).Column("employee_code");
            Map(f => f.imei).Column("imei");
            Map(f => f.phone).Column("phone");
            Map(f => f.mobile).Column("mobile");
            Map(f => f.comments).Column("comments");
            Map(f => f.is_active).Column("is_active");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_update).Column("last_update");

            AutoMap();
        }
    }

    /// <summary>
    /// Extends holds JavaScript text that refers to self, Data, parent and roollglobal, so those
    /// names must exist wherever that text ends up; ObjectName is set to
    /// QuestionnaireRelatedEntity.
    /// </summary>
    public class CompanyUsersMobileDevicesSearcKo : KoObject<CompanyUsersMobileDevicesSearch>
    {
        public CompanyUsersMobileDevicesSearcKo()
        {
            ObjectName = "QuestionnaireRelatedEntity";
            // rowSaveAttempt starts false, so the required rules stay silent until a row save sets
            // it true or parent.saveAllAttempt() returns true; the three fields repeat the same
            // rule with the same message text.
            Extends = @"
            self.rowSaveAttempt = ko.observable(false);
            self.imei = ko.observable(Data.imei).extend({required:{
                        message: roollglobal.getTranslation(""This field is required"", ""This field is required""),
                        onlyIf: function () {
                            return self.rowSaveAttempt() || parent.saveAllAttempt();
                        }
            }});
            self.phone = ko.observable(Data.phone).extend({required:{
                        message: roollglobal.getTranslation(""This field is required"", ""This field is required""),
                        onlyIf: function () {
                            return self.rowSaveAttempt() || parent.saveAllAttempt();
                        }
            }});
            self.mobile = ko.observable(Data.mobile).extend({required:{
                        message: roollglobal.getTranslation(""This field is required"", ""This field is required""),
                        onlyIf: function () {
                            return self.rowSaveAttempt() || parent.saveAllAttempt();
                        }
            }});";

            AutoMap();
        }
    }
}
