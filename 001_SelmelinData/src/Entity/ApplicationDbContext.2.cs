using Microsoft.AspNet.Identity.EntityFramework;
using SELMELIN.Data.EntityModels;
using System.Data.Entity;
using System.Collections.Generic;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Security.Principal;
using System.Security.Claims;
using System.Data.Common;

namespace SELMELIN.Data.Entity
{
    public partial class ApplicationDbContext : IdentityDbContext<ApplicationUser>
    {
        #region Overrides

        protected override void OnModelCreating(DbModelBuilder builder)
        {
            // Runs first so the ASP.NET Identity tables for ApplicationUser are mapped before the
            // tables below. Otherwise the Identity entities lose their keys and relationships.
            base.OnModelCreating(builder);

            // Without this convention, Entity Framework would look for pluralised tables (for
            // example "companys" for company). With it removed, each entity class name is used
            // exactly as the table name.
            builder.Conventions.Remove<PluralizingTableNameConvention>();
            // Every table and the Identity tables go under the PostgreSQL "public" schema. Without
            // this, Entity Framework's default "dbo" schema would be used, and that schema does
            // not normally exist in a Npgsql database.
            builder.HasDefaultSchema("public");

            // Each entity below needs an explicit key because its key property does not follow the
            // Id / <Type>Id naming convention. Without a key, model building fails for that type.
            builder.Entity<admin_navmenu>().HasKey(t => t.node_id);
            builder.Entity<company>().HasKey(t => t.company_id);
            builder.Entity<company_addresses>().HasKey(t => t.address_id);
            // For composite keys, the order of members in the anonymous type sets the key column
            // order. DbSet.Find must receive the values in that same order, here company_id then
            // business_type_id.
            builder.Entity<company_business_type>().HasKey(t => new { t.company_id, t.business_type_id });
            builder.Entity<company_certification>().HasKey(t => new { t.certification_id, t.company_id });
            builder.Entity<company_certification_attachment>().HasKey(t => t.attachment_id);
            builder.Entity<company_certification_file>().HasKey(t => t.file_id);
            // Keying history rows on (file_id, version) allows many rows per file, but only one
            // row for each version number. Saving a second row with a version that is already used
            // for a file conflicts on the key.
            builder.Entity<company_certification_file_history>().HasKey(t => new { t.file_id, t.version });
            builder.Entity<company_custom_certification>().HasKey(t => t.custom_certification_id);
            builder.Entity<company_custom_certification_attachment>().HasKey(t => t.attachment_id);
            builder.Entity<company_custom_certification_file>().HasKey(t => t.file_id);
            builder.Entity<company_custom_certification_file_history>().HasKey(t => new { t.file_id, t.version });
            // Keyed on company_id alone, so there is at most one financial-info row per company,
            // sharing the company's key value.
            builder.Entity<company_financial_info>().HasKey(t => t.company_id);
            builder.Entity<company_groups>().HasKey(t => new { t.group_id, t.company_id });
            // Both this table and company_titles_people use a member named company in their key,
            // not company_id. Lambdas and Find calls must use that name and order.
            builder.Entity<company_groups_people>().HasKey(t => new { t.company, t.group_id, t.person_id });
            builder.Entity<company_ralretro_platts_files>().HasKey(t => t.file_id);
            builder.Entity<company_image>().HasKey(t => t.image_id);
            builder.Entity<company_internal_supplier>().HasKey(t => t.company_internal_supplier_id);
            builder.Entity<company_internal_supplier_category>().HasKey(t => t.company_internal_supplier_category_id);
            builder.Entity<company_location>().HasKey(t => t.location_id);
            builder.Entity<company_people>().HasKey(t => new { t.company_id, t.person_id });
            builder.Entity<company_position>().HasKey(t => t.position_id);
            builder.Entity<company_product>().HasKey(t => t.product_id);
            builder.Entity<company_product_category>().HasKey(t => new { t.category_id, t.company_id });
            builder.Entity<company_role>().HasKey(t => new { t.role_id, t.company_id });
            builder.Entity<company_role_module_permissions>().HasKey(t => t.permission_id);
            // Same pattern as financial info: one settings row per company.
            builder.Entity<company_settings>().HasKey(t => t.company_id);
            builder.Entity<company_store_users>().HasKey(t => new { t.company_id, t.store_id, t.user_id });
            // A supplier may appear once per (group, company) pair. The same supplier in two
            // groups of one company gives two rows.
            builder.Entity<company_supplier>().HasKey(t => new { t.group_id, t.company_id, t.supplier_id });
            builder.Entity<company_supplier_group>().HasKey(t => t.group_id);
            builder.Entity<company_tax_category>().HasKey(t => t.category_id);
            builder.Entity<company_titles>().HasKey(t => new { t.title_id, t.company_id });
            builder.Entity<company_titles_chart>().HasKey(t => new { t.title_id, t.company_id, t.chart_id });
            builder.Entity<company_titles_people>().HasKey(t => new { t.company, t.title_id, t.person_id });
            builder.Entity<company_validation_step>().HasKey(t => t.step_id);
            builder.Entity<company_vehicle>().HasKey(t => t.vehicle_id);
            builder.Entity<conv_conversation>().HasKey(t => t.conv_id);
            builder.Entity<conv_message>().HasKey(t => t.msg_id);
            builder.Entity<conv_participant>().HasKey(t => t.participant_id);
            builder.Entity<conv_viewstate>().HasKey(t => t.viewstate_id);
            builder.Entity<datetime_schedule_status>().HasKey(t => t.status_id);
            builder.Entity<datetime_schedules>().HasKey(t => t.schedule_id);
            builder.Entity<expense>().HasKey(t => t.expense_id);
            // Shares its key with expense, so each expense has at most one approval header. The
            // per-role details and per-person responses fan out beneath it on (expense_id,
            // role_id[, person_id]).
            builder.Entity<expense_approval>().HasKey(t => t.expense_id);
            builder.Entity<expense_approval>().Property(t => t.expense_id).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);
            builder.Entity<expense_approval_details>().HasKey(t => new { t.expense_id, t.role_id });
            builder.Entity<expense_approval_responses>().HasKey(t => new { t.expense_id, t.role_id, t.person_id });
            builder.Entity<expense_attachment>().HasKey(t => t.attachment_id);
            builder.Entity<expense_category>().HasKey(t => t.category_id);
            builder.Entity<expense_file>().HasKey(t => t.file_id);
            builder.Entity<expense_file_history>().HasKey(t => new { t.file_id, t.version });
            builder.Entity<expense_item>().HasKey(t => t.expense_item_id);
            builder.Entity<expense_item_group_a>().HasKey(t => t.group_id);
            builder.Entity<expense_item_group_b>().HasKey(t => t.group_id);
            builder.Entity<expense_item_group_c>().HasKey(t => t.group_id);
            // Only one row of group titles per company.
            builder.Entity<expense_item_group_titles>().HasKey(t => t.company_id);
            builder.Entity<expense_item_history>().HasKey(t => new { t.expense_item_id, t.version });
            builder.Entity<expense_item_type>().HasKey(t => t.type_id);
            builder.Entity<expense_mileage>().HasKey(t => t.entry_id);
            builder.Entity<expense_month_limit>().HasKey(t => t.limit_id);
            builder.Entity<expense_payment_type>().HasKey(t => t.type_id);
            builder.Entity<expense_role_item_type>().HasKey(t => t.id);
            builder.Entity<expense_roles>().HasKey(t => new { t.role_id, t.company_id });
            builder.Entity<expense_roles>().Property(t => t.role_id).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            builder.Entity<expense_roles_chart>().HasKey(t => new { t.role_id, t.company_id, t.chart_id });
            builder.Entity<expense_roles_people>().HasKey(t => new { t.company_id, t.role_id, t.person_id });
            builder.Entity<expense_view_status>().HasKey(t => new { t.expense_id, t.person_id });
            builder.Entity<import_sync_daily_salesman_store>().HasKey(t => t.table_id);
            builder.Entity<log_mobile_logins>().HasKey(t => t.log_id);
            builder.Entity<log_search>().HasKey(t => t.log_search_id);
            builder.Entity<log_search_result_selection>().HasKey(t => t.log_search_result_selection_id);
            // One session-alive row per person and company. A later write for the same pair
            // replaces that row rather than adding a new one.
            builder.Entity<log_session_alive>().HasKey(t => new { t.person_id, t.company_id });
            builder.Entity<messaging_folder>().HasKey(t => new { t.folder_id, t.message_type });
            builder.Entity<messaging_folder_translation>().HasKey(t => new { t.folder_id, t.language });
            builder.Entity<messaging_message>().HasKey(t => t.message_id);
            builder.Entity<messaging_message_type>().HasKey(t => t.type_id);
            // Keyed on type_id only, unlike the other translation tables that also key on
            // language. Only one translation row per message type can be tracked.
            builder.Entity<messaging_message_type_translation>().HasKey(t => t.type_id);
            // All four members form the key, so one person can hold several rows for the same
            // message as long as placement or folder differs.
            builder.Entity<messaging_recipient>().HasKey(t => new { t.message_id, t.person_id, t.placement, t.folder_id });
            builder.Entity<messaging_roles>().HasKey(t => new { t.role_id, t.company_id });
            builder.Entity<messaging_roles_chart>().HasKey(t => new { t.role_id, t.company_id, t.chart_id });
            builder.Entity<messaging_roles_people>().HasKey(t => new { t.company_id, t.role_id, t.person_id });
            builder.Entity<notification_folder>().HasKey(t => t.folder_id);
            // The entity class name ends in an underscore. Because pluralising is off, the table
            // name must match it exactly.
            builder.Entity<notification_folder_translation_>().HasKey(t => new { t.folder_id, t.language });
            builder.Entity<notifications>().HasKey(t => t.notification_id);
            builder.Entity<person>().HasKey(t => t.person_id);
            builder.Entity<person_asset>().HasKey(t => t.asset_id);
            builder.Entity<person_category>().HasKey(t => t.person_category_id);
            builder.Entity<person_change_password>().HasKey(t => t.change_id);
            builder.Entity<person_company_role>().HasKey(t => t.person_company_role_id);
            builder.Entity<person_contact>().HasKey(t => t.person_contact_id);
            builder.Entity<person_contact_type>().HasKey(t => t.type_id);
            builder.Entity<person_default>().HasKey(t => new { t.person_id, t.company_id });
            builder.Entity<person_expense_values>().HasKey(t => new { t.person_id, t.company_id });
            builder.Entity<person_general_setting>().HasKey(t => t.person_id);
            builder.Entity<person_image>().HasKey(t => t.image_id);
            builder.Entity<person_internal_company>().HasKey(t => new { t.person_id, t.company_id, t.internal_supplier_id });
            // Stores one view state per person, group code, attribute code and company.
            builder.Entity<person_last_viewstate>().HasKey(t => new { t.person_id, t.groupcode, t.attr_code, t.company_id });
            builder.Entity<person_location>().HasKey(t => new { t.person_id, t.company_id });
            builder.Entity<person_login_attempt>().HasKey(t => t.attempt_id);
            builder.Entity<person_permissions>().HasKey(t => t.permission_id);
            builder.Entity<person_permissions_log>().HasKey(t => t.update_id);
            builder.Entity<person_position>().HasKey(t => new { t.position_id, t.person_id, t.company_id });
            builder.Entity<person_request_values>().HasKey(t => new { t.person_id, t.company_id });
            builder.Entity<person_vehicle>().HasKey(t => new { t.person_id, t.company_id });
            builder.Entity<product_import_attachment>().HasKey(t => t.attachment_id);
            builder.Entity<product_import_attempt>().HasKey(t => t.attempt_id);
            builder.Entity<product_import_file>().HasKey(t => t.file_id);
            builder.Entity<product_import_file_history>().HasKey(t => new { t.file_id, t.version });
            builder.Entity<quote_message>().HasKey(t => t.message_id);
            // One view-status row per request, offering company and person. The same person
            // viewing messages from two offerers gets two rows.
            builder.Entity<quote_message_view_status>().HasKey(t => new { t.request_id, t.offerer_company_id, t.person_id });
            builder.Entity<quote_offer>().HasKey(t => t.offer_id);
            builder.Entity<quote_offer_item>().HasKey(t => t.offer_item_id);
            builder.Entity<quote_offer_item_history>().HasKey(t => t.offer_item_history_id);
            builder.Entity<quote_offer_view_status>().HasKey(t => new { t.offer_id, t.person_id });
            builder.Entity<quote_request>().HasKey(t => t.quote_id);
            // Like expense approval: at most one approval header per quote, with details keyed by
            // title and responses by title and person.
            builder.Entity<quote_request_approval>().HasKey(t => t.quote_id);
            builder.Entity<quote_request_approval>().Property(t => t.quote_id).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);
            builder.Entity<quote_request_approval_details>().HasKey(t => new { t.quote_id, t.title_id });
            builder.Entity<quote_request_approval_responses>().HasKey(t => new { t.quote_id, t.title_id, t.person_id });
            builder.Entity<quote_request_attachment>().HasKey(t => t.attachment_id);
            builder.Entity<quote_request_file>().HasKey(t => t.file_id);
            builder.Entity<quote_request_file_history>().HasKey(t => new { t.file_id, t.version });
            builder.Entity<quote_request_folder_view_status>().HasKey(t => new { t.quote_id, t.person_id });
            builder.Entity<quote_request_item>().HasKey(t => t.request_item_id);
            builder.Entity<quote_request_notification>().HasKey(t => new { t.quote_id, t.notification_id });
            builder.Entity<quote_request_preset>().HasKey(t => t.request_preset_id);
            builder.Entity<quote_request_rule>().HasKey(t => t.id);
            builder.Entity<quote_request_running_view_status>().HasKey(t => new { t.quote_id, t.person_id });
            builder.Entity<quote_request_setting>().HasKey(t => new { t.quote_id, t.setting_id });
            // One target row per quote, sharing the quote's key.
            builder.Entity<quote_request_target>().HasKey(t => t.quote_id);
            builder.Entity<registration_company>().HasKey(t => t.company_id);
            builder.Entity<registration_invitation>().HasKey(t => t.invitation_id);
            builder.Entity<registration_invitation_recipients>().HasKey(t => t.recipient_id);
            builder.Entity<registration_profiles>().HasKey(t => t.registration_id);
            builder.Entity<sys_approval_folder>().HasKey(t => t.folder_id);
            builder.Entity<sys_approval_folder_translation>().HasKey(t => new { t.folder_id, t.language });
            builder.Entity<sys_approval_status>().HasKey(t => t.status_id);
            builder.Entity<sys_approval_status_translation>().HasKey(t => new { t.status_id, t.language });
            builder.Entity<sys_city>().HasKey(t => t.city_id);
            // For city translations, language comes first in the key. Find takes (language,
            // city_id). Other translation tables such as currency put the id first, so check each
            // mapping before calling Find.
            builder.Entity<sys_city_translation>().HasKey(t => new { t.language, t.city_id });
            builder.Entity<sys_company_annual_revenue>().HasKey(t => t.revenue_id);
            builder.Entity<sys_company_annual_revenue_translation>().HasKey(t => new { t.revenue_id, t.language });
            builder.Entity<sys_company_business_type>().HasKey(t => t.business_type_id);
            builder.Entity<sys_company_business_type_translation>().HasKey(t => new { t.business_type_id, t.language });
            builder.Entity<sys_company_certification>().HasKey(t => t.certification_id);
            builder.Entity<sys_company_certification_translation>().HasKey(t => new { t.certification_id, t.language });
            builder.Entity<sys_company_subscription>().HasKey(t => t.id);
            builder.Entity<sys_company_subscription_buy_invoice_info>().HasKey(t => t.id);
            builder.Entity<sys_company_subscription_details>().HasKey(t => t.id);
            builder.Entity<sys_company_subscription_invoice>().HasKey(t => t.id);
            builder.Entity<sys_company_transaction>().HasKey(t => t.id);
            builder.Entity<sys_company_type>().HasKey(t => t.type_id);
            // sys_company_type_translation is keyed again further down with the members in the
            // opposite order. Entity Framework keeps the last HasKey call for a type, so the order
            // in effect is (language, type_id).
            builder.Entity<sys_company_type_translation>().HasKey(t => new { t.type_id, t.language });
            builder.Entity<sys_country>().HasKey(t => t.country_id);
            builder.Entity<sys_country_translation>().HasKey(t => new { t.language, t.country_id });
            // This call replaces the key set a few lines above. Composite-key lookups on this
            // entity must pass language first.
            builder.Entity<sys_company_type_translation>().HasKey(t => new { t.language, t.type_id });
            builder.Entity<sys_currency>().HasKey(t => t.currency_id);
            builder.Entity<sys_currency_translation>().HasKey(t => new { t.currency_id, t.language });
            builder.Entity<sys_dashboard>().HasKey(t => new { t.group_id, t.dashboard_id });
            builder.Entity<sys_dashboard_colors>().HasKey(t => t.color_id);
            builder.Entity<sys_dashboard_company>().HasKey(t => t.company_id);
            builder.Entity<sys_dashboard_group>().HasKey(t => t.group_id);
            builder.Entity<sys_dashboard_translation>().HasKey(t => new { t.language, t.dashboard_id });
            builder.Entity<sys_entity_category>().HasKey(t => t.category_id);
            builder.Entity<sys_entity_category_translation>().HasKey(t => new { t.category_id, t.language });
            builder.Entity<sys_expense_folder>().HasKey(t => t.folder_id);
            builder.Entity<sys_expense_folder_translation>().HasKey(t => new { t.folder_id, t.language });
            builder.Entity<sys_expense_item_base_type>().HasKey(t => t.type_id);
            builder.Entity<sys_expense_item_base_type_translation>().HasKey(t => new { t.type_id, t.language });
            builder.Entity<sys_expense_payment_base_type>().HasKey(t => t.payment_type_id);
            // The base type uses payment_type_id, but its translation keys on type_id plus
            // language. The names differ across the pair.
            builder.Entity<sys_expense_payment_base_type_translation>().HasKey(t => new { t.type_id, t.language });
            builder.Entity<sys_expense_status>().HasKey(t => t.status_id);
            builder.Entity<sys_expense_status_translation>().HasKey(t => new { t.status_id, t.language });
            builder.Entity<sys_global_product_types>().HasKey(t => t.type_id);
            builder.Entity<sys_global_product_types_translation>().HasKey(t => new { t.type_id, t.language });
            builder.Entity<sys_global_products>().HasKey(t => t.product_id);
            builder.Entity<sys_industry>().HasKey(t => t.industry_id);
            // Keyed on industry_id alone, so only one translation per industry can be held,
            // whatever the language.
            builder.Entity<sys_industry_translation>().HasKey(t => t.industry_id);
            builder.Entity<sys_language>().HasKey(t => t.language_id);
            builder.Entity<sys_language_translation>().HasKey(t => new { t.language, t.language_id });
            builder.Entity<sys_module_permissions>().HasKey(t => t.node_id);
            builder.Entity<sys_numberformat>().HasKey(t => t.format_id);
            builder.Entity<sys_permission_type>().HasKey(t => t.permission_id);
            builder.Entity<sys_permission_type_translation>().HasKey(t => new { t.permission_id, t.language });
            // The policy tables and sys_transaction_fee all key on (id, code). The same id may
            // repeat with different codes.
            builder.Entity<sys_policy_amount>().HasKey(t => new { t.id, t.code });
            builder.Entity<sys_policy_month>().HasKey(t => new { t.id, t.code });
            builder.Entity<sys_policy_puser>().HasKey(t => new { t.id, t.code });
            builder.Entity<sys_policy_suser>().HasKey(t => new { t.id, t.code });
            builder.Entity<sys_price_limit_action>().HasKey(t => t.action_id);
            builder.Entity<sys_price_limit_action_translation>().HasKey(t => new { t.action_id, t.language });
            builder.Entity<sys_request_folder>().HasKey(t => t.folder_id);
            builder.Entity<sys_request_folder_translation>().HasKey(t => new { t.folder_id, t.language });
            builder.Entity<sys_request_status>().HasKey(t => t.status_id);
            builder.Entity<sys_request_status_translation>().HasKey(t => new { t.status_id, t.language });
            // Keyed on the language code itself rather than a numeric id.
            builder.Entity<sys_spoken_language>().HasKey(t => t.language_code);
            builder.Entity<sys_state>().HasKey(t => t.state_id);
            builder.Entity<sys_state_translation>().HasKey(t => new { t.language, t.state_id });
            builder.Entity<sys_subscription>().HasKey(t => t.id);
            builder.Entity<sys_subscription_detail>().HasKey(t => t.id);
            builder.Entity<sys_subscription_query>().HasKey(t => t.id);
            builder.Entity<sys_title>().HasKey(t => t.title_id);
            builder.Entity<sys_title_translation>().HasKey(t => new { t.language, t.title_id });
            builder.Entity<sys_transaction_fee>().HasKey(t => new { t.id, t.code });
            builder.Entity<sys_transaction_payment>().HasKey(t => t.payment_id);
            builder.Entity<sys_transaction_payment_detail>().HasKey(t => t.payment_detail_id);
            builder.Entity<sys_uom>().HasKey(t => t.uom_id);
            builder.Entity<sys_uom_translation>().HasKey(t => new { t.uom_id, t.language });
            builder.Entity<sys_uom_type>().HasKey(t => t.uom_type_id);
            builder.Entity<sys_uom_type_translation>().HasKey(t => new { t.language, t.uom_type_id });
            builder.Entity<sys_upload_files>().HasKey(t => t.file_id);
            builder.Entity<sys_user_licensetype_translation>().HasKey(t => new { t.language, t.type_id });
            builder.Entity<sys_user_permission>().HasKey(t => t.id);
            builder.Entity<sys_user_type>().HasKey(t => t.type_id);
            builder.Entity<sys_user_type_translation>().HasKey(t => new { t.language, t.type_id });
            builder.Entity<web_page>().HasKey(t => t.page_id);
            builder.Entity<web_page_available_control>().HasKey(t => t.id);
            builder.Entity<web_page_control>().HasKey(t => t.id);
            builder.Entity<web_page_control_property>().HasKey(t => t.id);
            builder.Entity<web_page_custom>().HasKey(t => t.custom_pageid);
            builder.Entity<web_page_translation>().HasKey(t => t.id);
            builder.Entity<web_page_translation_key>().HasKey(t => t.id);
            builder.Entity<web_page_type>().HasKey(t => t.id);
        }

        #endregion
    }
}
