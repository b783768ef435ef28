/*
 * Persists widget display settings (colours, alignment, image sizes, grid dimensions and
 * positions) in sys_mag_widget_setting, each tied to a company and a page_code. The overridden SQL
 * properties serve the generic repository. The extra readers fetch one widget by id, the single
 * widget of a page, or a page's non-deleted widgets as dropdown entries.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Magazine;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    public class WidgetSettingRepository : DapperRepository<WidgetSetting>
    {

        public WidgetSettingRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public WidgetSettingRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                return @"SELECT	id, title, preview_image, widget_background_color, widget_title_color, widget_title_alignment, image_height, image_width, show_statistics, statistics_background_color, statistics_text_color, content_title_color, content_text_color, content_text_alignment, number_of_rows, number_of_column, more_text, more_box_color, more_box_background_color, button_color, button_text_color, icon_background_color, icon_radius, icon_text_color, vertical_position, horizontal_position, create_date, create_user, last_update, last_user, company_id, is_deleted, code, page_code
                        FROM sys_mag_widget_setting {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM sys_mag_widget_setting {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // Unlike the other magazine tables, create_date and last_update come from the
                // entity rather than now(), so the caller must set both before inserting.
                return @"INSERT INTO sys_mag_widget_setting(title, preview_image, widget_background_color, widget_title_color, widget_title_alignment, image_height, image_width, show_statistics, statistics_background_color, statistics_text_color, content_title_color, content_text_color, content_text_alignment, number_of_rows, number_of_column, more_text, more_box_color, more_box_background_color, button_color, button_text_color, icon_background_color, icon_radius, icon_text_color, vertical_position, horizontal_position, create_date, create_user, last_update, last_user, company_id, is_deleted, code, page_code)
						VALUES (:title, :preview_image, :widget_background_color, :widget_title_color, :widget_title_alignment, :image_height, :image_width, :show_statistics, :statistics_background_color, :statistics_text_color, :content_title_color, :content_text_color, :content_text_alignment, :number_of_rows, :number_of_column, :more_text, :more_box_color, :more_box_background_color, :button_color, :button_text_color, :icon_background_color, :icon_radius, :icon_text_color, :vertical_position, :horizontal_position, :create_date, :create_user, :last_update, :last_user, :company_id, :is_deleted, :code, :page_code)
                        RETURNING *;";
            }
        }

        public override string updateSql
        {
            get
            {
                // create_date, create_user and company_id are not in the SET list, so an update
                // cannot move a widget to another company. last_update must be supplied by the
                // caller.
                return @"UPDATE sys_mag_widget_setting 
                            SET title=:title,
                                preview_image=:preview_image,
                                widget_background_color=:widget_background_color,
                                widget_title_color=:widget_title_color,
                                widget_title_alignment=:widget_title_alignment,
                                image_height=:image_height,
                                image_width=:image_width,
                                show_statistics=:show_statistics,
                                statistics_background_color=:statistics_background_color,
                                statistics_text_color=:statistics_text_color,
                                content_title_color=:content_title_color,
                                content_text_color=:content_text_color,
                                content_text_alignment=:content_text_alignment,
                                number_of_rows=:number_of_rows,
                                number_of_column=:number_of_column,
                                more_text=:more_text,
                                more_box_color=:more_box_color,
                                more_box_background_color=:more_box_background_color,
                                button_color=:button_color,
                                button_text_color=:button_text_color,
                                icon_background_color=:icon_background_color,
                                icon_radius=:icon_radius,
                                icon_text_color=:icon_text_color,
                                vertical_position=:vertical_position,
                                horizontal_position=:horizontal_position,
                                last_update=:last_update,
                                last_user=:last_user,
                                is_deleted=:is_deleted, 
                                code=:code,
                                page_code=:page_code
                         WHERE id=:id
                            RETURNING *;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM sys_mag_widget_setting WHERE id=:id;";
            }
        }

        /// <summary>
        /// Returns null when the id does not exist or belongs to another company. Deleted widgets
        /// are still returned.
        /// </summary>
        public WidgetSettingDetail getWidgetSettingDetailById(int widget_id, int company_id)
        {
            string finder = string.Format(@"SELECT * FROM sys_mag_widget_setting WHERE id = {0} AND company_id = {1};", widget_id, company_id);
            return QueryContext<WidgetSettingDetail>(finder).FirstOrDefault();
        }

        /// <summary>
        /// Expects at most one row per page and company, deleted rows included. Zero rows gives
        /// null, and two or more make SingleOrDefault throw InvalidOperationException.
        /// </summary>
        public WidgetSettingDetail getSingleWidgetSettingDetailByPage(int page_code, int company_id)
        {
            string finder = string.Format(@"SELECT * FROM sys_mag_widget_setting WHERE page_code = {0} AND company_id = {1};", page_code, company_id);
            return QueryContext<WidgetSettingDetail>(finder).SingleOrDefault(); ;
        }

        /// <summary>
        /// Only id and title are selected, so the other WidgetSettingDetail properties stay at
        /// their defaults and only those two feed the dropdown.
        /// </summary>
        public List<Generic_DropdownList> GetWidgetSettingList(int page_code, int company_id)
        {
            var widgetList = new List<Generic_DropdownList>();

            // Excludes deleted widgets and has no ORDER BY, so the list comes back in whatever
            // order the database returns.
            var finder = string.Format("SELECT id,title FROM sys_mag_widget_setting WHERE company_id = {0} and is_deleted = false and page_code = {1};", company_id, page_code);
            foreach (var item in QueryContext<WidgetSettingDetail>(finder).ToList())
            {
                // id becomes the option value and title becomes its text.
                widgetList.Add(new Generic_DropdownList { 
                    value = item.id,
                    text = item.title
                });
            }

            return widgetList;
        }
    }
}
