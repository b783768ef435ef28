/*
 * Reads widget settings for a company through a widget setting repository, either a single record
 * by widget id or a dropdown-style list by page code. Exceptions are logged with a method tag and
 * turned into null returns. The two string constructors build the repository from connection
 * details, while the third takes one ready-made.
 */
using System;
using System.Collections.Generic;
using SELMELIN.POCOs.Magazine;
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes.Magazine;

namespace SELMELIN.Data.Services.Magazine
{
    public class WidgetSettingService
    {

        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private WidgetSettingRepository widgetSettingRepo { get; set; }

        public WidgetSettingService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            widgetSettingRepo = new WidgetSettingRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public WidgetSettingService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            widgetSettingRepo = new WidgetSettingRepository(dbconnstr, dbprovider, "id");
        }

        public WidgetSettingService(WidgetSettingRepository widgetSettingRepo)
        {
            this.widgetSettingRepo = widgetSettingRepo;
        }

        /// <summary>
        /// A widget_id of zero or less skips the database and returns an empty, newly constructed
        /// detail instead of null. Example: widget_id 0 yields a blank WidgetSettingDetail, while
        /// widget_id 12 returns whatever the repository finds for that id and company.
        /// </summary>
        public WidgetSettingDetail getWidgetSettingDetailById(int widget_id, int company_id)
        {
            try
            {
                var data = new WidgetSettingDetail();

                if (widget_id > 0)
                { 
                    data = widgetSettingRepo.getWidgetSettingDetailById(widget_id, company_id);
                }

                return data;

            }
            catch (Exception exc)
            {
                // Only the widget id goes into the log context; company_id is not recorded.
                ErrorHandler.ErrorLog(exc.Message, "SELMELIN.Data.Services:WidgetSettingService:getWidgetSettingDetailById", "Widget Id: " + widget_id);
                return null;
            }
 

        }

        /// <summary>
        /// Both arguments go unchanged to the repository; a null result can come from a logged
        /// exception rather than from an empty list of settings.
        /// </summary>
        public List<POCOs.Generic_DropdownList> GetWidgetSettingList(int page_code,int company_id)
        {

            try
            {
                return widgetSettingRepo.GetWidgetSettingList(page_code,company_id);
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorLog(exc.Message, "SELMELIN.Data.Services:WidgetSettingService:GetWidgetSettingList", "Company ID : " + company_id );
                return null;
            }

        }
    }
}
