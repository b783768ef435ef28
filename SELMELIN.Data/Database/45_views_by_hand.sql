-- Views written by hand: the code shows what they hold (or reads them through functions of 50_functions.sql).

-- Scorecard values (legacy score_ model) with their scorecard, KPI, category, period and entity, one view per
-- entity type and one per preview table; kpi_bucket_id (the KPI of the value) is the scores grid's default sort
-- (SearchEngine.ScorecardValue). A group's values are those of a store group (company_store_group).
create view score_scorecards_person_view as
select sc.title, v.scorecard_id, k.category_id, v.kpi_id, c.title as categorytitle, k.title as kpititle,
       v.person_id as table_id, p.employee_code as table_code, trim(coalesce(p.last_name, '') || ' ' || coalesce(p.first_name, '')) as table_description,
       v.value, v.value_id, v.target, v.percentage, v.points, ct.maxpoints as targetpoints, k.valuetype, k.code as kpi_code,
       vt.type_description as valuetypedescr, sc.company_id, v.last_update, sp.code as period_code, v.period_id, v.kpi_id as kpi_bucket_id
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
       vt.type_description as valuetypedescr, sc.company_id, v.last_update, sp.code as period_code, v.period_id, v.kpi_id as kpi_bucket_id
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
       v.group_id as table_id, g.group_code as table_code, g.description as table_description,
       v.value, v.value_id, v.target, v.percentage, v.points, ct.maxpoints as targetpoints, k.valuetype, k.code as kpi_code,
       vt.type_description as valuetypedescr, sc.company_id, v.last_update, sp.code as period_code, v.period_id, v.kpi_id as kpi_bucket_id
from score_scorecard_values_group v
join score_scorecard sc on sc.scorecard_id = v.scorecard_id
join score_scorecard_kpi k on k.kpi_id = v.kpi_id
left join score_scorecard_kpi_categories c on c.category_id = k.category_id
left join score_scorecard_kpi_constraint ct on ct.kpi_id = v.kpi_id and ct.scorecard_id = v.scorecard_id
left join score_scorecard_value_types vt on vt.type_id = k.valuetype
left join score_scorecard_period sp on sp.period_id = v.period_id
left join company_store_group g on g.store_group_id = v.group_id and g.company_id = sc.company_id;

create view score_scorecards_group_preview_view as
select sc.title, v.scorecard_id, k.category_id, v.kpi_id, c.title as categorytitle, k.title as kpititle,
       v.group_id as table_id, g.group_code as table_code, g.description as table_description,
       v.value, v.value_id, v.target, v.percentage, v.points, ct.maxpoints as targetpoints, k.valuetype, k.code as kpi_code,
       vt.type_description as valuetypedescr, sc.company_id, v.last_update, sp.code as period_code, v.period_id
from score_scorecard_values_group_preview v
join score_scorecard sc on sc.scorecard_id = v.scorecard_id
join score_scorecard_kpi k on k.kpi_id = v.kpi_id
left join score_scorecard_kpi_categories c on c.category_id = k.category_id
left join score_scorecard_kpi_constraint ct on ct.kpi_id = v.kpi_id and ct.scorecard_id = v.scorecard_id
left join score_scorecard_value_types vt on vt.type_id = k.valuetype
left join score_scorecard_period sp on sp.period_id = v.period_id
left join company_store_group g on g.store_group_id = v.group_id and g.company_id = sc.company_id;

-- Article invitations with the invited person's name, username and role in the company.
create view mag_send_invitation_view as
select i.*, p.first_name, p.last_name, p.email, p.username as uname,
       (select r.role_id from person_company_role r where r.person_id = i.person_id and r.company_id = i.company_id order by r.role_id limit 1) as role_id
from mag_article_send_invitation i
left join person p on p.person_id = i.person_id;

-- Static texts of the mobile app, one row per text of its company.
create view mobile_app_language_translation_view as
select t.id, t.code, t.name, t.language_id, t.language_code, t.language_title,
       t.company_id, t.is_active, t.is_deleted, t.create_date, t.create_user, t.last_update, t.last_user
from mobile_app_language_static_text t;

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
       count(*) filter (where exists (select 1 from company_task_not_doable_reason nd where nd.task_id = t.task_id)) over w as "StoreStatisticsNotDoableTasks",
       count(*) filter (where t.deadline < now() and coalesce(t.status, 0) <> 70) over w as "StoreStatisticsLateTasks",
       round(100.0 * count(*) filter (where t.status = 70) over w / count(*) over w) as "StoreStatisticsPctCompleted",
       max(t.last_update) over w as store_last_update, min(t.start_date) over w as store_start_date,
       t.task_id, lpad(t.task_id::text, 8, '0') as task_code, t.title as task_action_title, t.description as task_action_description
from task_action_header h
join company_task t on t.task_action_header_id = h.task_action_id
left join company_stores s on s.store_id = t.store_id
left join company_cron_schedule c on c.schedule_id = h.recurrence_schedule
left join company_department d on d.id = h.department
left join task_action_category ca on ca.id = h.category
window w as (partition by h.task_action_id, t.store_id);

-- The export's filter reads header.department_action and header.category_action (the action's ids), while its
-- GROUP BY lists the view's own columns: they are given in attribute notation, outside header.*.
create function department_action(flight_plan_actions_export_view) returns integer language sql stable as $$ select $1.department_id $$;
create function category_action(flight_plan_actions_export_view) returns integer language sql stable as $$ select $1.category_id $$;

-- Team tasks, one row per assignee (and, while a drop-box task is not taken, per eligible person) with the person's
-- role at the task's store; task_action_task_id is the action task a task was made from (a task not made from an
-- action is its own).
create view grouped_team_tasks as
select case when coalesce(t.task_action_header_id, 0) = 0 then t.task_id else t.task_template_id end as task_action_task_id,
       t.store_id, coalesce(t.task_action_header_id, 0) as task_action_id, t.company_id, t.parent_task_id,
       r.description as task_assignee_role_description, r.role_id as task_assignee_role_id, h.title as task_action_title,
       a.title as task_action_task_title, a.description as task_action_task_description, t.task_id, t.title, t.description,
       t.department, t.status, t.estimated_time, t.completion_number, t.create_date, t.create_user, t.last_update, t.last_user,
       t.is_new, t.start_date, t.deadline, t.visible_from, t.allow_main_reassignment, t.allow_subtask_creation, t.priority,
       t.requires_review, t.task_type,
       trim(coalesce(p.employee_code || ' ', '') || coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) as person_description,
       p.username as assignee_username, p.person_id as assignee_person_id, t.assignment_type, t.completion_type, t.dropbox_taken,
       t.is_sent_to_gatekeeper, t.required_file_type, t.file_uploaded, t.is_personal_task, t.base_task_template_id,
       coalesce(t.task_action_header_id, 0) = 0 as front_end_created, null::text as roles_description, null::text as image,
       false as is_task_grouped, trim(coalesce(c.first_name, '') || ' ' || coalesce(c.last_name, '')) as full_name_of_create_user,
       null::integer as reassign_user, t.quick_response, h.category
from company_task t
left join lateral (select x.person_id from company_task_assignee x where x.task_id = t.task_id
                   union
                   select e.person_id from company_task_eligible_assignee e where e.task_id = t.task_id and not coalesce(t.dropbox_taken, false)) tp on true
left join person p on p.person_id = tp.person_id
left join company_store_users su on su.user_id = tp.person_id and su.store_id = t.store_id
left join company_role r on r.role_id = su.role_id
left join task_action_header h on h.task_action_id = t.task_action_header_id
left join task_action_task a on a.task_id = t.task_template_id
left join person c on c.person_id = t.create_user;
