-- Views written by hand: the code shows what they hold (or reads them through functions of 50_functions.sql).

-- Scorecard values (legacy score_ model) with their scorecard, KPI, category, period and entity, one view per
-- entity type and one per preview table.
create view score_scorecards_person_view as
select sc.title, v.scorecard_id, k.category_id, v.kpi_id, c.title as categorytitle, k.title as kpititle,
       v.person_id as table_id, p.employee_code as table_code, trim(coalesce(p.last_name, '') || ' ' || coalesce(p.first_name, '')) as table_description,
       v.value, v.value_id, v.target, v.percentage, v.points, ct.maxpoints as targetpoints, k.valuetype, k.code as kpi_code,
       vt.type_description as valuetypedescr, sc.company_id, v.last_update, sp.code as period_code, v.period_id
from score_scorecard_values_person v
join score_scorecard sc on sc.scorecard_id = v.scorecard_id
join score_scorecard_kpi k on k.kpi_id = v.kpi_id
left join score_scorecard_kpi_categories c on c.category_id = k.category_id
left join score_scorecard_kpi_constraint ct on ct.kpi_id = v.kpi_id and ct.scorecard_id = v.scorecard_id
left join score_scorecard_value_types vt on vt.type_id = k.valuetype
left join score_scorecard_period sp on sp.period_id = v.period_id
left join person p on p.person_id = v.person_id;

create view score_scorecards_person_preview_view as
select sc.title, v.scorecard_id, k.category_id, v.kpi_id, c.title as categorytitle, k.title as kpititle,
       v.person_id as table_id, p.employee_code as table_code, trim(coalesce(p.last_name, '') || ' ' || coalesce(p.first_name, '')) as table_description,
       v.value, v.value_id, v.target, v.percentage, v.points, ct.maxpoints as targetpoints, k.valuetype, k.code as kpi_code,
       vt.type_description as valuetypedescr, sc.company_id, v.last_update, sp.code as period_code, v.period_id
from score_scorecard_values_person_preview v
join score_scorecard sc on sc.scorecard_id = v.scorecard_id
join score_scorecard_kpi k on k.kpi_id = v.kpi_id
left join score_scorecard_kpi_categories c on c.category_id = k.category_id
left join score_scorecard_kpi_constraint ct on ct.kpi_id = v.kpi_id and ct.scorecard_id = v.scorecard_id
left join score_scorecard_value_types vt on vt.type_id = k.valuetype
left join score_scorecard_period sp on sp.period_id = v.period_id
left join person p on p.person_id = v.person_id;

create view score_scorecards_store_view as
select sc.title, v.scorecard_id, k.category_id, v.kpi_id, c.title as categorytitle, k.title as kpititle,
       v.store_id as table_id, s.store_code as table_code, s.description as table_description,
       v.value, v.value_id, v.target, v.percentage, v.points, ct.maxpoints as targetpoints, k.valuetype, k.code as kpi_code,
       vt.type_description as valuetypedescr, sc.company_id, v.last_update, sp.code as period_code, v.period_id
from score_scorecard_values_store v
join score_scorecard sc on sc.scorecard_id = v.scorecard_id
join score_scorecard_kpi k on k.kpi_id = v.kpi_id
left join score_scorecard_kpi_categories c on c.category_id = k.category_id
left join score_scorecard_kpi_constraint ct on ct.kpi_id = v.kpi_id and ct.scorecard_id = v.scorecard_id
left join score_scorecard_value_types vt on vt.type_id = k.valuetype
left join score_scorecard_period sp on sp.period_id = v.period_id
left join company_stores s on s.store_id = v.store_id;

create view score_scorecards_store_preview_view as
select sc.title, v.scorecard_id, k.category_id, v.kpi_id, c.title as categorytitle, k.title as kpititle,
       v.store_id as table_id, s.store_code as table_code, s.description as table_description,
       v.value, v.value_id, v.target, v.percentage, v.points, ct.maxpoints as targetpoints, k.valuetype, k.code as kpi_code,
       vt.type_description as valuetypedescr, sc.company_id, v.last_update, sp.code as period_code, v.period_id
from score_scorecard_values_store_preview v
join score_scorecard sc on sc.scorecard_id = v.scorecard_id
join score_scorecard_kpi k on k.kpi_id = v.kpi_id
left join score_scorecard_kpi_categories c on c.category_id = k.category_id
left join score_scorecard_kpi_constraint ct on ct.kpi_id = v.kpi_id and ct.scorecard_id = v.scorecard_id
left join score_scorecard_value_types vt on vt.type_id = k.valuetype
left join score_scorecard_period sp on sp.period_id = v.period_id
left join company_stores s on s.store_id = v.store_id;

create view score_scorecards_group_view as
select sc.title, v.scorecard_id, k.category_id, v.kpi_id, c.title as categorytitle, k.title as kpititle,
       v.group_id as table_id, g.code as table_code, g.description as table_description,
       v.value, v.value_id, v.target, v.percentage, v.points, ct.maxpoints as targetpoints, k.valuetype, k.code as kpi_code,
       vt.type_description as valuetypedescr, sc.company_id, v.last_update, sp.code as period_code, v.period_id
from score_scorecard_values_group v
join score_scorecard sc on sc.scorecard_id = v.scorecard_id
join score_scorecard_kpi k on k.kpi_id = v.kpi_id
left join score_scorecard_kpi_categories c on c.category_id = k.category_id
left join score_scorecard_kpi_constraint ct on ct.kpi_id = v.kpi_id and ct.scorecard_id = v.scorecard_id
left join score_scorecard_value_types vt on vt.type_id = k.valuetype
left join score_scorecard_period sp on sp.period_id = v.period_id
left join company_groups g on g.group_id = v.group_id and g.company_id = sc.company_id;

create view score_scorecards_group_preview_view as
select sc.title, v.scorecard_id, k.category_id, v.kpi_id, c.title as categorytitle, k.title as kpititle,
       v.group_id as table_id, g.code as table_code, g.description as table_description,
       v.value, v.value_id, v.target, v.percentage, v.points, ct.maxpoints as targetpoints, k.valuetype, k.code as kpi_code,
       vt.type_description as valuetypedescr, sc.company_id, v.last_update, sp.code as period_code, v.period_id
from score_scorecard_values_group_preview v
join score_scorecard sc on sc.scorecard_id = v.scorecard_id
join score_scorecard_kpi k on k.kpi_id = v.kpi_id
left join score_scorecard_kpi_categories c on c.category_id = k.category_id
left join score_scorecard_kpi_constraint ct on ct.kpi_id = v.kpi_id and ct.scorecard_id = v.scorecard_id
left join score_scorecard_value_types vt on vt.type_id = k.valuetype
left join score_scorecard_period sp on sp.period_id = v.period_id
left join company_groups g on g.group_id = v.group_id and g.company_id = sc.company_id;

-- Article invitations with the invited person's name.
create view mag_send_invitation_view as
select i.*, p.first_name, p.last_name, p.email
from mag_article_send_invitation i
left join person p on p.person_id = i.person_id;

-- Static texts of the mobile app with the company's translation of each, per language.
create view mobile_app_language_translation_view as
select t.id, t.code, t.name, kv.value, coalesce(kv.language_id, t.language_id) as language_id, t.language_code, t.language_title,
       coalesce(kv.company_id, t.company_id) as company_id, t.is_active, coalesce(kv.is_deleted, t.is_deleted) as is_deleted,
       kv.id as key_value_id, t.create_date, t.create_user, t.last_update, t.last_user
from mobile_app_language_static_text t
left join mobile_app_language_key_value kv on kv.mobile_app_language_static_text_id = t.id;

-- One row per task of a flight-plan action: the action, its store and the store's task statistics.
create view flight_plan_actions_export_view as
select h.task_action_id, 'A' || lpad(h.task_action_id::text, 7, '0') as action_code, h.title, h.description,
       h.department as department_id, h.category as category_id, h.start_date, h.due_date, h.status, h.priority,
       h.show_in_flight_plan, h.base_schedule_action_id, h.recurrence_schedule, h.last_recurrence_date, h.date_iteration_type,
       c.cron_trigger, c.yearly_count, d.description as "Department", ca.description as "Category",
       t.store_id, h.company_id, s.description as "Store",
       count(*) over w as "StoreStatisticsTotalTasks",
       sum(t.estimated_time) over w as "StoreStatisticsEstimatedWorkhoursTotal",
       count(*) filter (where t.status = 70) over w as "StoreStatisticsCompletedTasks",
       count(nd.task_id) over w as "StoreStatisticsNotDoableTasks",
       count(*) filter (where t.deadline < now() and coalesce(t.status, 0) <> 70) over w as "StoreStatisticsLateTasks",
       round(100.0 * count(*) filter (where t.status = 70) over w / count(*) over w) as "StoreStatisticsPctCompleted",
       max(t.last_update) over w as store_last_update, min(t.start_date) over w as store_start_date,
       t.task_id, lpad(t.task_id::text, 8, '0') as task_code, t.title as task_action_title, t.description as task_action_description
from task_action_header h
join company_task t on t.task_action_header_id = h.task_action_id
left join company_stores s on s.store_id = t.store_id
left join company_task_not_doable_reason nd on nd.task_id = t.task_id
left join company_cron_schedule c on c.schedule_id = h.recurrence_schedule
left join company_department d on d.id = h.department
left join task_action_category ca on ca.id = h.category
window w as (partition by h.task_action_id, t.store_id);
