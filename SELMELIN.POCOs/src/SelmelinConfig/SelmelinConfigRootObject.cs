/*
 * The root of the installation settings tree. It groups logos and compression switches, MyTasks
 * defaults and Excel template strings, each in its own class under SelmelinInstallationConfig.
 */
using SELMELIN.POCOs.Company;
using System;

namespace SELMELIN.POCOs.SelmelinConfig
{  
    public class SelmelinInstallationConfig
    {
        public SystemConfig SystemDetails { get; set; }
        public MyTasksConfig MyTasks { get; set; }
        public ExcelTemplateConfig Templates { get; set; }

    }

    public class SystemConfig
    {
        public string LoginPageLogo { get; set; }
        public string SideMenuLogo { get; set; }
        /// <summary>
        /// MaxDownloadFileSize is held as a string, so any number or unit it carries is parsed by
        /// the code that reads it.
        /// </summary>
        public string MaxDownloadFileSize { get; set; }
        public bool EnableApiResponseCompression { get; set; }
        public bool EnableMVCCompression { get; set; }

    }
    public class MyTasksConfig
    {
        public bool DefaultAppearInFlightPlan { get; set; }
        public bool DefaultAllowReassignment { get; set; }
        /// <summary>
        /// The default task start and end times are TimeSpan values, and nothing here checks that
        /// the end comes after the start.
        /// </summary>
        public TimeSpan DefaultTaskStartTime { get; set; }
        public TimeSpan DefaultTaskEndTime { get; set; }
        public string ExcludefromAllStores { get; set; }
        public string IncludeCustomRolesForAllRoles { get; set; }
        public bool NotifyUsersOnPublish { get; set; }
        public string visit_log_role_code { get; set; }
    }

    public class ExcelTemplateConfig
    {
        public string SimpleTicketTemplate { get; set; }
        public string MyTasksVisitLogTemplate { get; set; }
    }
}
