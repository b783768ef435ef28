/*
 * Manages widget display settings per company and page code in sys_mag_widget_setting. The base
 * repository runs the select, count, insert, update and delete templates here, and three lookups
 * query the table directly. One fetches by id, one expects a single row per page code, and one
 * lists a page's non-deleted widgets as dropdown items. Every lookup is scoped to a company_id.
 */
using SynoTo.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet;
using System.Linq;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories.Classes.MyWallet
{
    public class WidgetSettingRepository : DapperRepository<WidgetSetting>
    {
        public WidgetSettingRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }
        public WidgetSettingRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }
        
        public override string selectSql
        {
            get
            {
                // Columns are listed by name, and the template has no {page_offset} or
                // {page_limit} placeholder, unlike the other select templates in these
                // repositories.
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
                // Unlike the wallet repositories, create_date, last_update and is_deleted are
                // bound from the row rather than set by now(), so the caller must fill them before
                // inserting.
                return @"INSERT INTO sys_mag_widget_setting(title, preview_image, widget_background_color, widget_title_color, widget_title_alignment, image_height, image_width, show_statistics, statistics_background_color, statistics_text_color, content_title_color, content_text_color, content_text_alignment, number_of_rows, number_of_column, more_text, more_box_color, more_box_background_color, button_color, button_text_color, icon_background_color, icon_radius, icon_text_color, vertical_position, horizontal_position, create_date, create_user, last_update, last_user, company_id, is_deleted, code, page_code)
						VALUES (:title, :preview_image, :widget_background_color, :widget_title_color, :widget_title_alignment, :image_height, :image_width, :show_statistics, :statistics_background_color, :statistics_text_color, :content_title_color, :content_text_color, :content_text_alignment, :number_of_rows, :number_of_column, :more_text, :more_box_color, :more_box_background_color, :button_color, :button_text_color, :icon_background_color, :icon_radius, :icon_text_color, :vertical_position, :horizontal_position, :create_date, :create_user, :last_update, :last_user, :company_id, :is_deleted, :code, :page_code)
                        RETURNING *;";
            }
        }

        public override string updateSql
        {
            get
            {
                // is_deleted is written from the row, so an update can also soft-delete or restore
                // a widget. company_id and the creation stamps stay as stored.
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
                // Removes the row outright; soft deletion goes through is_deleted in the update.
                return @"DELETE FROM sys_mag_widget_setting WHERE id=:id;";
            }
        }
        public WidgetSettingDetail getWidgetSettingDetailById(int widget_id, int company_id)
        {
            // Matches on id and company only, so a row flagged is_deleted is still returned. No
            // match gives null.
            string sqlCommand = string.Format("SELECT * FROM sys_mag_widget_setting WHERE id = {0} AND company_id = {1};", widget_id, company_id);
            return this.QueryContext<WidgetSettingDetail>(sqlCommand).FirstOrDefault<WidgetSettingDetail>();
        }

        public WidgetSettingDetail getSingleWidgetSettingDetailByPage(int page_code, int company_id)
        {
            // SingleOrDefault returns null when no row matches. It throws
            // InvalidOperationException when two or more rows share the page code for the company,
            // and deleted rows count too because is_deleted is not filtered.
            string sqlCommand = string.Format("SELECT * FROM sys_mag_widget_setting WHERE page_code = {0} AND company_id = {1};", page_code, company_id);
            return this.QueryContext<WidgetSettingDetail>(sqlCommand).SingleOrDefault<WidgetSettingDetail>();
        }

        public List<Generic_DropdownList> GetWidgetSettingList(int page_code, int company_id)
        {
            List<Generic_DropdownList> result = new List<Generic_DropdownList>();
            // Only id and title are selected, so the other fields of each WidgetSettingDetail keep
            // their defaults. With no ORDER BY the list order is whatever the database returns,
            // and no match yields an empty list.
            string sqlCommand = string.Format("SELECT id,title FROM sys_mag_widget_setting WHERE company_id = {0} and is_deleted = false and page_code = {1};", company_id, page_code);
            List<WidgetSettingDetail> grp = this.QueryContext<WidgetSettingDetail>(sqlCommand).ToList();
            foreach (var item in grp)
            {

                // Each widget becomes one dropdown entry, with its id as the value and its title
                // as the text.
                result.Add(new Generic_DropdownList()
                {
                    value = item.id,
                    text = item.title
                });
            }
            return result;
        }
    }
}
