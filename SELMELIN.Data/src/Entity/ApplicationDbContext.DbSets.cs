/*
 * Declares the Entity Framework sets that the data layer queries and saves through, as one part of
 * the partial ApplicationDbContext. Because the class derives from
 * IdentityDbContext<ApplicationUser>, the same context also carries the ASP.NET Identity user,
 * role, claim and login sets inherited from its base. Application tables and identity tables
 * therefore share one context instance and one SaveChanges call. Entity Framework finds each
 * public DbSet property below when it builds the model, which is how its entity type enters the
 * model, and callers reach the data through these properties by name. Create is a parameterless
 * factory that hands out a new, independent context on each call.
 */
using Microsoft.AspNet.Identity.EntityFramework;
using SELMELIN.Data.EntityModels;
using SELMELIN.POCOs.ShopifyApp;
using SELMELIN.POCOs.Profile;
using SELMELIN.POCOs.MarketplaceNew;

namespace SELMELIN.Data.Entity {
    public partial class ApplicationDbContext : IdentityDbContext<ApplicationUser> {
        /// <summary>
        /// Returns a new context on every call, never a cached one, so each caller owns its
        /// instance and should dispose it when done. Change tracking and pending edits live in that
        /// single instance, so an entity loaded through one context is not tracked by another and
        /// must be attached before another context can save it. The signature matches
        /// Func&lt;ApplicationDbContext&gt;, so the method can be passed as a method group wherever
        /// such a factory delegate is expected.
        /// </summary>
        public static ApplicationDbContext Create() {
            // Goes through the parameterless constructor, so the connection and configuration the
            // context uses are whatever that constructor sets up; nothing is chosen here.
            return new ApplicationDbContext();
        }

        //System Tables
        public System.Data.Entity.DbSet<admin_navmenu> admin_navmenu { get; set; }
        /// <summary>
        /// The company sets run from here through company_vehicle, in alphabetical order. They hold
        /// company-scoped data such as addresses, certifications, people, groups, roles, suppliers,
        /// products and settings. Each is its own entity type, and any links to company come from
        /// the entity classes or model configuration, not from these declarations.
        /// </summary>
        public System.Data.Entity.DbSet<company> company { get; set; }
        public System.Data.Entity.DbSet<company_addresses> company_addresses { get; set; }
        public System.Data.Entity.DbSet<company_business_type> company_business_type { get; set; }
        /// <summary>
        /// Certifications use four sets: the certification row, its attachment, its file and the
        /// file's history. These declarations define no cascade or ordering between them, so code
        /// that removes or replaces a certification must deal with the related sets itself, or rely
        /// on whatever relationships the model defines.
        /// </summary>
        public System.Data.Entity.DbSet<company_certification> company_certification { get; set; }
        public System.Data.Entity.DbSet<company_certification_attachment> company_certification_attachment { get; set; }
        public System.Data.Entity.DbSet<company_certification_file> company_certification_file { get; set; }
        public System.Data.Entity.DbSet<company_certification_file_history> company_certification_file_history { get; set; }
        /// <summary>
        /// Custom certifications repeat the same four-set layout as the standard ones above, with
        /// certification, attachment, file and file history. They are separate entity types, so a
        /// query over one family never returns rows from the other.
        /// </summary>
        public System.Data.Entity.DbSet<company_custom_certification> company_custom_certification { get; set; }
        public System.Data.Entity.DbSet<company_custom_certification_attachment> company_custom_certification_attachment { get; set; }
        public System.Data.Entity.DbSet<company_custom_certification_file> company_custom_certification_file { get; set; }
        public System.Data.Entity.DbSet<company_custom_certification_file_history> company_custom_certification_file_history { get; set; }
        /// <summary>
        /// Financial info is held in its own set rather than on company, so reading it needs a
        /// separate query or a navigation defined on the entity classes.
        /// </summary>
        public System.Data.Entity.DbSet<company_financial_info> company_financial_info { get; set; }
        /// <summary>
        /// Groups and titles each pair a definition set with a people set, company_groups with
        /// company_groups_people and company_titles with company_titles_people. Membership is
        /// therefore added or removed through the people set, not on the definition row.
        /// </summary>
        public System.Data.Entity.DbSet<company_groups> company_groups { get; set; }
        public System.Data.Entity.DbSet<company_groups_people> company_groups_people { get; set; }
        /// <summary>
        /// The name is used as it stands; it follows the same company_ prefix and sits in
        /// alphabetical order with its neighbours.
        /// </summary>
        public System.Data.Entity.DbSet<company_ralretro_platts_files> company_ralretro_platts_files { get; set; }
        public System.Data.Entity.DbSet<company_image> company_image { get; set; }
        public System.Data.Entity.DbSet<company_internal_supplier> company_internal_supplier { get; set; }
        public System.Data.Entity.DbSet<company_internal_supplier_category> company_internal_supplier_category { get; set; }
        public System.Data.Entity.DbSet<company_location> company_location { get; set; }
        public System.Data.Entity.DbSet<company_people> company_people { get; set; }
        public System.Data.Entity.DbSet<company_position> company_position { get; set; }
        public System.Data.Entity.DbSet<company_product> company_product { get; set; }
        public System.Data.Entity.DbSet<company_product_category> company_product_category { get; set; }
        public System.Data.Entity.DbSet<company_role> company_role { get; set; }
        /// <summary>
        /// Module permissions attached to a company role sit in their own set, separate from the
        /// system-wide sys_module_permissions declared further down.
        /// </summary>
        public System.Data.Entity.DbSet<company_role_module_permissions> company_role_module_permissions { get; set; }
        public System.Data.Entity.DbSet<company_settings> company_settings { get; set; }
        public System.Data.Entity.DbSet<company_store_users> company_store_users { get; set; }
        /// <summary>
        /// company_supplier and company_internal_supplier are distinct entity types with their own
        /// sets, so supplier lookups must pick the right one; a row added to one does not appear in
        /// the other.
        /// </summary>
        public System.Data.Entity.DbSet<company_supplier> company_supplier { get; set; }
        public System.Data.Entity.DbSet<company_supplier_group> company_supplier_group { get; set; }
        public System.Data.Entity.DbSet<company_tax_category> company_tax_category { get; set; }
        public System.Data.Entity.DbSet<company_titles> company_titles { get; set; }
        public System.Data.Entity.DbSet<company_titles_chart> company_titles_chart { get; set; }
        public System.Data.Entity.DbSet<company_titles_people> company_titles_people { get; set; }
        public System.Data.Entity.DbSet<company_validation_step> company_validation_step { get; set; }
        public System.Data.Entity.DbSet<company_vehicle> company_vehicle { get; set; }
        /// <summary>
        /// The conv_ sets cover conversations, their messages, their participants and per-user view
        /// state. They are separate from the messaging_ sets declared later, so code that works on
        /// one family does not read or write the other.
        /// </summary>
        public System.Data.Entity.DbSet<conv_conversation> conv_conversation { get; set; }
        public System.Data.Entity.DbSet<conv_message> conv_message { get; set; }
        public System.Data.Entity.DbSet<conv_participant> conv_participant { get; set; }
        public System.Data.Entity.DbSet<conv_viewstate> conv_viewstate { get; set; }
        /// <summary>
        /// Schedules and their statuses are two sets, so a schedule's status text or value is held
        /// apart from the schedule row itself.
        /// </summary>
        public System.Data.Entity.DbSet<datetime_schedule_status> datetime_schedule_status { get; set; }
        public System.Data.Entity.DbSet<datetime_schedules> datetime_schedules { get; set; }
        /// <summary>
        /// The expense sets run through expense_view_status and form the largest single prefix
        /// group here. They cover the expense, its approvals and responses, attachments, files and
        /// history, items and item history, mileage, month limits, payment types and expense roles.
        /// </summary>
        public System.Data.Entity.DbSet<expense> expense { get; set; }
        /// <summary>
        /// Approval data is split into three sets: the approval, its details and its responses.
        /// This same three-way split appears again for quote requests further down.
        /// </summary>
        public System.Data.Entity.DbSet<expense_approval> expense_approval { get; set; }
        public System.Data.Entity.DbSet<expense_approval_details> expense_approval_details { get; set; }
        public System.Data.Entity.DbSet<expense_approval_responses> expense_approval_responses { get; set; }
        public System.Data.Entity.DbSet<expense_attachment> expense_attachment { get; set; }
        public System.Data.Entity.DbSet<expense_category> expense_category { get; set; }
        public System.Data.Entity.DbSet<expense_file> expense_file { get; set; }
        public System.Data.Entity.DbSet<expense_file_history> expense_file_history { get; set; }
        public System.Data.Entity.DbSet<expense_item> expense_item { get; set; }
        /// <summary>
        /// The three item group sets a, b and c are distinct entity types with their own sets, and
        /// they share a single titles set, expense_item_group_titles. The names are used exactly as
        /// they stand.
        /// </summary>
        public System.Data.Entity.DbSet<expense_item_group_a> expense_item_group_a { get; set; }
        public System.Data.Entity.DbSet<expense_item_group_b> expense_item_group_b { get; set; }
        public System.Data.Entity.DbSet<expense_item_group_c> expense_item_group_c { get; set; }
        public System.Data.Entity.DbSet<expense_item_group_titles> expense_item_group_titles { get; set; }
        public System.Data.Entity.DbSet<expense_item_history> expense_item_history { get; set; }
        public System.Data.Entity.DbSet<expense_item_type> expense_item_type { get; set; }
        public System.Data.Entity.DbSet<expense_mileage> expense_mileage { get; set; }
        public System.Data.Entity.DbSet<expense_month_limit> expense_month_limit { get; set; }
        public System.Data.Entity.DbSet<expense_payment_type> expense_payment_type { get; set; }
        /// <summary>
        /// Expense roles follow the same shape as company titles and messaging roles, with the role
        /// set, a chart set and a people set, plus this mapping from role to item type.
        /// </summary>
        public System.Data.Entity.DbSet<expense_role_item_type> expense_role_item_type { get; set; }
        public System.Data.Entity.DbSet<expense_roles> expense_roles { get; set; }
        public System.Data.Entity.DbSet<expense_roles_chart> expense_roles_chart { get; set; }
        public System.Data.Entity.DbSet<expense_roles_people> expense_roles_people { get; set; }
        public System.Data.Entity.DbSet<expense_view_status> expense_view_status { get; set; }
        /// <summary>
        /// This set stands alone under the import_sync prefix; nothing else in this context shares
        /// that prefix.
        /// </summary>
        public System.Data.Entity.DbSet<import_sync_daily_salesman_store> import_sync_daily_salesman_store { get; set; }
        /// <summary>
        /// The log_ sets hold records of mobile logins, searches, selected search results and live
        /// sessions. Each is an ordinary entity set, so it is written through the same SaveChanges
        /// unit of work as the rest of the context.
        /// </summary>
        public System.Data.Entity.DbSet<log_mobile_logins> log_mobile_logins { get; set; }
        public System.Data.Entity.DbSet<log_search> log_search { get; set; }
        public System.Data.Entity.DbSet<log_search_result_selection> log_search_result_selection { get; set; }
        public System.Data.Entity.DbSet<log_session_alive> log_session_alive { get; set; }
        /// <summary>
        /// The messaging_ sets pair folders and message types with their own _translation sets,
        /// alongside messages, recipients and the roles, chart and people trio.
        /// </summary>
        public System.Data.Entity.DbSet<messaging_folder> messaging_folder { get; set; }
        public System.Data.Entity.DbSet<messaging_folder_translation> messaging_folder_translation { get; set; }
        public System.Data.Entity.DbSet<messaging_message> messaging_message { get; set; }
        public System.Data.Entity.DbSet<messaging_message_type> messaging_message_type { get; set; }
        public System.Data.Entity.DbSet<messaging_message_type_translation> messaging_message_type_translation { get; set; }
        public System.Data.Entity.DbSet<messaging_recipient> messaging_recipient { get; set; }
        public System.Data.Entity.DbSet<messaging_roles> messaging_roles { get; set; }
        public System.Data.Entity.DbSet<messaging_roles_chart> messaging_roles_chart { get; set; }
        public System.Data.Entity.DbSet<messaging_roles_people> messaging_roles_people { get; set; }
        /// <summary>
        /// Notifications have a folder set, a folder translation set and the notifications set
        /// itself.
        /// </summary>
        public System.Data.Entity.DbSet<notification_folder> notification_folder { get; set; }
        /// <summary>
        /// The trailing underscore belongs to both the entity type and the property name, so code
        /// must spell it that way. This is the only translation set here whose name does not end in
        /// _translation.
        /// </summary>
        public System.Data.Entity.DbSet<notification_folder_translation_> notification_folder_translation_ { get; set; }
        public System.Data.Entity.DbSet<notifications> notifications { get; set; }
        /// <summary>
        /// The person sets run through person_vehicle and hold per-person data such as assets,
        /// contacts, defaults, settings, images, locations, login attempts, permissions and
        /// positions. Each is a separate set, so loading a person does not by itself load any of
        /// them.
        /// </summary>
        public System.Data.Entity.DbSet<person> person { get; set; }
        public System.Data.Entity.DbSet<person_asset> person_asset { get; set; }
        public System.Data.Entity.DbSet<person_category> person_category { get; set; }
        public System.Data.Entity.DbSet<person_change_password> person_change_password { get; set; }
        /// <summary>
        /// Company roles are assigned to people through this set rather than stored on person, so a
        /// person can be linked to roles here independently of the other person data.
        /// </summary>
        public System.Data.Entity.DbSet<person_company_role> person_company_role { get; set; }
        public System.Data.Entity.DbSet<person_contact> person_contact { get; set; }
        public System.Data.Entity.DbSet<person_contact_type> person_contact_type { get; set; }
        public System.Data.Entity.DbSet<person_default> person_default { get; set; }
        public System.Data.Entity.DbSet<person_expense_values> person_expense_values { get; set; }
        public System.Data.Entity.DbSet<person_general_setting> person_general_setting { get; set; }
        public System.Data.Entity.DbSet<person_image> person_image { get; set; }
        public System.Data.Entity.DbSet<person_internal_company> person_internal_company { get; set; }
        public System.Data.Entity.DbSet<person_last_viewstate> person_last_viewstate { get; set; }
        public System.Data.Entity.DbSet<person_location> person_location { get; set; }
        public System.Data.Entity.DbSet<person_login_attempt> person_login_attempt { get; set; }
        /// <summary>
        /// Permissions and their log are two sets. A write to person_permissions does not by itself
        /// add a person_permissions_log row; any code that wants both records has to add both.
        /// </summary>
        public System.Data.Entity.DbSet<person_permissions> person_permissions { get; set; }
        public System.Data.Entity.DbSet<person_permissions_log> person_permissions_log { get; set; }
        public System.Data.Entity.DbSet<person_position> person_position { get; set; }
        public System.Data.Entity.DbSet<person_request_values> person_request_values { get; set; }
        public System.Data.Entity.DbSet<person_vehicle> person_vehicle { get; set; }
        /// <summary>
        /// Product imports use the same attachment, file and file history layout as certifications,
        /// plus an attempt set.
        /// </summary>
        public System.Data.Entity.DbSet<product_import_attachment> product_import_attachment { get; set; }
        public System.Data.Entity.DbSet<product_import_attempt> product_import_attempt { get; set; }
        public System.Data.Entity.DbSet<product_import_file> product_import_file { get; set; }
        public System.Data.Entity.DbSet<product_import_file_history> product_import_file_history { get; set; }
        /// <summary>
        /// The quote_ sets run through quote_request_target. They hold messages, offers with items
        /// and item history, and requests with their approvals, attachments, files, items,
        /// notifications, presets, rules, settings and targets.
        /// </summary>
        public System.Data.Entity.DbSet<quote_message> quote_message { get; set; }
        public System.Data.Entity.DbSet<quote_message_view_status> quote_message_view_status { get; set; }
        /// <summary>
        /// Offers keep item history in a separate set, quote_offer_item_history. Changing a
        /// quote_offer_item row does not write history unless the calling code adds it.
        /// </summary>
        public System.Data.Entity.DbSet<quote_offer> quote_offer { get; set; }
        public System.Data.Entity.DbSet<quote_offer_item> quote_offer_item { get; set; }
        public System.Data.Entity.DbSet<quote_offer_item_history> quote_offer_item_history { get; set; }
        /// <summary>
        /// View status is tracked per kind in separate sets: message, offer, request folder and
        /// running request. Code that marks something as seen has to write to the set that matches
        /// what was viewed.
        /// </summary>
        public System.Data.Entity.DbSet<quote_offer_view_status> quote_offer_view_status { get; set; }
        public System.Data.Entity.DbSet<quote_request> quote_request { get; set; }
        /// <summary>
        /// Request approvals use the same approval, details and responses split as expense
        /// approvals, but as separate entity types, so neither family's queries return rows from
        /// the other.
        /// </summary>
        public System.Data.Entity.DbSet<quote_request_approval> quote_request_approval { get; set; }
        public System.Data.Entity.DbSet<quote_request_approval_details> quote_request_approval_details { get; set; }
        public System.Data.Entity.DbSet<quote_request_approval_responses> quote_request_approval_responses { get; set; }
        public System.Data.Entity.DbSet<quote_request_attachment> quote_request_attachment { get; set; }
        public System.Data.Entity.DbSet<quote_request_file> quote_request_file { get; set; }
        public System.Data.Entity.DbSet<quote_request_file_history> quote_request_file_history { get; set; }
        public System.Data.Entity.DbSet<quote_request_folder_view_status> quote_request_folder_view_status { get; set; }
        public System.Data.Entity.DbSet<quote_request_item> quote_request_item { get; set; }
        public System.Data.Entity.DbSet<quote_request_notification> quote_request_notification { get; set; }
        public System.Data.Entity.DbSet<quote_request_preset> quote_request_preset { get; set; }
        public System.Data.Entity.DbSet<quote_request_rule> quote_request_rule { get; set; }
        public System.Data.Entity.DbSet<quote_request_running_view_status> quote_request_running_view_status { get; set; }
        public System.Data.Entity.DbSet<quote_request_setting> quote_request_setting { get; set; }
        public System.Data.Entity.DbSet<quote_request_target> quote_request_target { get; set; }
        /// <summary>
        /// The registration_ sets hold company registrations, invitations with their recipients,
        /// and profiles.
        /// </summary>
        public System.Data.Entity.DbSet<registration_company> registration_company { get; set; }
        public System.Data.Entity.DbSet<registration_invitation> registration_invitation { get; set; }
        public System.Data.Entity.DbSet<registration_invitation_recipients> registration_invitation_recipients { get; set; }
        public System.Data.Entity.DbSet<registration_profiles> registration_profiles { get; set; }
        /// <summary>
        /// The sys_ sets run from here to sys_user_type_translation. In most of them a base set is
        /// followed by a companion _translation set, but these declarations pair them only by name;
        /// any link between the two comes from the entity classes or model configuration.
        /// </summary>
        public System.Data.Entity.DbSet<sys_approval_folder> sys_approval_folder { get; set; }
        public System.Data.Entity.DbSet<sys_approval_folder_translation> sys_approval_folder_translation { get; set; }
        public System.Data.Entity.DbSet<sys_approval_status> sys_approval_status { get; set; }
        public System.Data.Entity.DbSet<sys_approval_status_translation> sys_approval_status_translation { get; set; }
        public System.Data.Entity.DbSet<sys_city> sys_city { get; set; }
        public System.Data.Entity.DbSet<sys_city_translation> sys_city_translation { get; set; }
        public System.Data.Entity.DbSet<sys_company_annual_revenue> sys_company_annual_revenue { get; set; }
        public System.Data.Entity.DbSet<sys_company_annual_revenue_translation> sys_company_annual_revenue_translation { get; set; }
        public System.Data.Entity.DbSet<sys_company_business_type> sys_company_business_type { get; set; }
        public System.Data.Entity.DbSet<sys_company_business_type_translation> sys_company_business_type_translation { get; set; }
        public System.Data.Entity.DbSet<sys_company_certification> sys_company_certification { get; set; }
        public System.Data.Entity.DbSet<sys_company_certification_translation> sys_company_certification_translation { get; set; }
        /// <summary>
        /// Company subscriptions are spread over four sets: the subscription, its buy invoice info,
        /// its details and its invoice. These are separate from the sys_subscription sets declared
        /// further down.
        /// </summary>
        public System.Data.Entity.DbSet<sys_company_subscription> sys_company_subscription { get; set; }
        public System.Data.Entity.DbSet<sys_company_subscription_buy_invoice_info> sys_company_subscription_buy_invoice_info { get; set; }
        public System.Data.Entity.DbSet<sys_company_subscription_details> sys_company_subscription_details { get; set; }
        public System.Data.Entity.DbSet<sys_company_subscription_invoice> sys_company_subscription_invoice { get; set; }
        /// <summary>
        /// Company transactions are declared here, apart from sys_transaction_fee,
        /// sys_transaction_payment and sys_transaction_payment_detail further down, so each of them
        /// has its own set.
        /// </summary>
        public System.Data.Entity.DbSet<sys_company_transaction> sys_company_transaction { get; set; }
        public System.Data.Entity.DbSet<sys_company_type> sys_company_type { get; set; }
        public System.Data.Entity.DbSet<sys_company_type_translation> sys_company_type_translation { get; set; }
        public System.Data.Entity.DbSet<sys_country> sys_country { get; set; }
        public System.Data.Entity.DbSet<sys_country_translation> sys_country_translation { get; set; }
        public System.Data.Entity.DbSet<sys_currency> sys_currency { get; set; }
        public System.Data.Entity.DbSet<sys_currency_translation> sys_currency_translation { get; set; }
        /// <summary>
        /// The dashboard sets are the dashboard with its translation, plus colors, company and
        /// group sets that have no translation companion.
        /// </summary>
        public System.Data.Entity.DbSet<sys_dashboard> sys_dashboard { get; set; }
        public System.Data.Entity.DbSet<sys_dashboard_colors> sys_dashboard_colors { get; set; }
        public System.Data.Entity.DbSet<sys_dashboard_company> sys_dashboard_company { get; set; }
        public System.Data.Entity.DbSet<sys_dashboard_group> sys_dashboard_group { get; set; }
        public System.Data.Entity.DbSet<sys_dashboard_translation> sys_dashboard_translation { get; set; }
        public System.Data.Entity.DbSet<sys_entity_category> sys_entity_category { get; set; }
        public System.Data.Entity.DbSet<sys_entity_category_translation> sys_entity_category_translation { get; set; }
        public System.Data.Entity.DbSet<sys_expense_folder> sys_expense_folder { get; set; }
        public System.Data.Entity.DbSet<sys_expense_folder_translation> sys_expense_folder_translation { get; set; }
        public System.Data.Entity.DbSet<sys_expense_item_base_type> sys_expense_item_base_type { get; set; }
        public System.Data.Entity.DbSet<sys_expense_item_base_type_translation> sys_expense_item_base_type_translation { get; set; }
        public System.Data.Entity.DbSet<sys_expense_payment_base_type> sys_expense_payment_base_type { get; set; }
        public System.Data.Entity.DbSet<sys_expense_payment_base_type_translation> sys_expense_payment_base_type_translation { get; set; }
        public System.Data.Entity.DbSet<sys_expense_status> sys_expense_status { get; set; }
        public System.Data.Entity.DbSet<sys_expense_status_translation> sys_expense_status_translation { get; set; }
        /// <summary>
        /// Global product types have a translation set, but sys_global_products has none, so
        /// product rows carry no paired translation set here.
        /// </summary>
        public System.Data.Entity.DbSet<sys_global_product_types> sys_global_product_types { get; set; }
        public System.Data.Entity.DbSet<sys_global_product_types_translation> sys_global_product_types_translation { get; set; }
        public System.Data.Entity.DbSet<sys_global_products> sys_global_products { get; set; }
        public System.Data.Entity.DbSet<sys_industry> sys_industry { get; set; }
        public System.Data.Entity.DbSet<sys_industry_translation> sys_industry_translation { get; set; }
        public System.Data.Entity.DbSet<sys_language> sys_language { get; set; }
        public System.Data.Entity.DbSet<sys_language_translation> sys_language_translation { get; set; }
        /// <summary>
        /// System-wide module permissions are a single set with no translation companion, unlike
        /// sys_permission_type just below.
        /// </summary>
        public System.Data.Entity.DbSet<sys_module_permissions> sys_module_permissions { get; set; }
        public System.Data.Entity.DbSet<sys_numberformat> sys_numberformat { get; set; }
        public System.Data.Entity.DbSet<sys_permission_type> sys_permission_type { get; set; }
        public System.Data.Entity.DbSet<sys_permission_type_translation> sys_permission_type_translation { get; set; }
        /// <summary>
        /// The four policy sets are named amount, month, puser and suser and have no translation
        /// companions. They are used under these names exactly as they stand.
        /// </summary>
        public System.Data.Entity.DbSet<sys_policy_amount> sys_policy_amount { get; set; }
        public System.Data.Entity.DbSet<sys_policy_month> sys_policy_month { get; set; }
        public System.Data.Entity.DbSet<sys_policy_puser> sys_policy_puser { get; set; }
        public System.Data.Entity.DbSet<sys_policy_suser> sys_policy_suser { get; set; }
        /// <summary>
        /// Price limit actions, request folders and request statuses each follow the
        /// base-plus-translation pairing.
        /// </summary>
        public System.Data.Entity.DbSet<sys_price_limit_action> sys_price_limit_action { get; set; }
        public System.Data.Entity.DbSet<sys_price_limit_action_translation> sys_price_limit_action_translation { get; set; }
        public System.Data.Entity.DbSet<sys_request_folder> sys_request_folder { get; set; }
        public System.Data.Entity.DbSet<sys_request_folder_translation> sys_request_folder_translation { get; set; }
        public System.Data.Entity.DbSet<sys_request_status> sys_request_status { get; set; }
        public System.Data.Entity.DbSet<sys_request_status_translation> sys_request_status_translation { get; set; }
        /// <summary>
        /// Spoken languages are a single set, separate from sys_language and its translation
        /// declared above.
        /// </summary>
        public System.Data.Entity.DbSet<sys_spoken_language> sys_spoken_language { get; set; }
        public System.Data.Entity.DbSet<sys_state> sys_state { get; set; }
        public System.Data.Entity.DbSet<sys_state_translation> sys_state_translation { get; set; }
        /// <summary>
        /// The subscription catalogue is three sets: subscription, detail and query.
        /// </summary>
        public System.Data.Entity.DbSet<sys_subscription> sys_subscription { get; set; }
        public System.Data.Entity.DbSet<sys_subscription_detail> sys_subscription_detail { get; set; }
        public System.Data.Entity.DbSet<sys_subscription_query> sys_subscription_query { get; set; }
        public System.Data.Entity.DbSet<sys_title> sys_title { get; set; }
        public System.Data.Entity.DbSet<sys_title_translation> sys_title_translation { get; set; }
        /// <summary>
        /// Transaction fees and payments are separate from sys_company_transaction; payment details
        /// are held in their own set.
        /// </summary>
        public System.Data.Entity.DbSet<sys_transaction_fee> sys_transaction_fee { get; set; }
        public System.Data.Entity.DbSet<sys_transaction_payment> sys_transaction_payment { get; set; }
        public System.Data.Entity.DbSet<sys_transaction_payment_detail> sys_transaction_payment_detail { get; set; }
        /// <summary>
        /// Units of measure pair a unit set and a unit type set, and each has its own translation
        /// set.
        /// </summary>
        public System.Data.Entity.DbSet<sys_uom> sys_uom { get; set; }
        public System.Data.Entity.DbSet<sys_uom_translation> sys_uom_translation { get; set; }
        public System.Data.Entity.DbSet<sys_uom_type> sys_uom_type { get; set; }
        public System.Data.Entity.DbSet<sys_uom_type_translation> sys_uom_type_translation { get; set; }
        /// <summary>
        /// Upload file records are a single set with no translation companion.
        /// </summary>
        public System.Data.Entity.DbSet<sys_upload_files> sys_upload_files { get; set; }
        /// <summary>
        /// License types and user types follow the base-plus-translation pairing, and
        /// sys_user_permission sits between them without one.
        /// </summary>
        public System.Data.Entity.DbSet<sys_user_licensetype> sys_user_licensetype { get; set; }
        public System.Data.Entity.DbSet<sys_user_licensetype_translation> sys_user_licensetype_translation { get; set; }
        public System.Data.Entity.DbSet<sys_user_permission> sys_user_permission { get; set; }
        public System.Data.Entity.DbSet<sys_user_type> sys_user_type { get; set; }
        public System.Data.Entity.DbSet<sys_user_type_translation> sys_user_type_translation { get; set; }
        /// <summary>
        /// The web_page_ sets hold pages, available controls, placed controls and control
        /// properties, custom pages, translations and translation keys, and page types.
        /// </summary>
        public System.Data.Entity.DbSet<web_page> web_page { get; set; }
        public System.Data.Entity.DbSet<web_page_available_control> web_page_available_control { get; set; }
        public System.Data.Entity.DbSet<web_page_control> web_page_control { get; set; }
        public System.Data.Entity.DbSet<web_page_control_property> web_page_control_property { get; set; }
        public System.Data.Entity.DbSet<web_page_custom> web_page_custom { get; set; }
        /// <summary>
        /// Page translations and translation keys are two sets, so text is stored separately from
        /// the keys it belongs to.
        /// </summary>
        public System.Data.Entity.DbSet<web_page_translation> web_page_translation { get; set; }
        public System.Data.Entity.DbSet<web_page_translation_key> web_page_translation_key { get; set; }
        public System.Data.Entity.DbSet<web_page_type> web_page_type { get; set; }
        /// <summary>
        /// The property name is plural while its entity type, shopify_customer, is singular, unlike
        /// the sets around it. Code reaches these rows through shopify_customers, and renaming the
        /// property changes every caller's accessor but not the entity type.
        /// </summary>
        public System.Data.Entity.DbSet<shopify_customer> shopify_customers { get; set; }
        /// <summary>
        /// Shopify products and customer notes keep their singular names, so only the customer set
        /// differs between type and property.
        /// </summary>
        public System.Data.Entity.DbSet<shopify_product> shopify_product { get; set; }
        public System.Data.Entity.DbSet<shopify_customer_note> shopify_customer_note { get; set; }
        /// <summary>
        /// The set is exposed as apiLog in camel case while its entity type is api_log. It is the
        /// only property here without the lower-case underscore style, so a search for api_log
        /// finds the type but not this accessor.
        /// </summary>
        public System.Data.Entity.DbSet<api_log> apiLog { get; set; }

    }
}
