-- PostgreSQL 15 schema, derived from the tables, columns and keys the code names.
-- Views the code reads. Where the code does not show how a view is built, it selects the
-- columns that its base table has and gives the others as typed nulls.

-- map:SELMELIN.POCOs/src/CompanyLoginsViewMap.cs
create view activity_log_logins_view as
select b.last_name,
       b.first_name,
       b.employee_code,
       s.store_code,
       s.description,
       l.log_id,
       b.username,
       b.person_id,
       l.in_date::date as in_date,
       l.in_date::time as in_time,
       p.company_id
from log_logins l
join person b on lower(b.username) = lower(l.username)
join company_people p on p.person_id = b.person_id
left join lateral (select cs.store_code, cs.description from company_store_users u join company_stores cs on cs.store_id = u.store_id
                   where u.user_id = b.person_id and u.company_id = p.company_id order by cs.store_code limit 1) s on true;

-- map:SELMELIN.POCOs/src/TargetSubmitAdminViewMap.cs
create view activity_log_target_submits_view as
select distinct on (s.store, s.trndate::date)
       b.last_name,
       b.first_name,
       b.employee_code,
       s.store as store_code,
       s.target_set_person_date as submit_time
from (select h.store, h.trndate, h.target_set_person, h.target_set_person_date from company_store_target_header h
      union
      select t.store, t.trndate, t.target_set_person, t.target_set_person_date from company_store_target t) s
left join person b on b.person_id = s.target_set_person
where s.target_set_person_date is not null
order by s.store, s.trndate::date, s.target_set_person_date desc;

-- dapper:SELMELIN.Data/src/Repositories/Classes/MyTaskList/LoginLogRepository.cs
create view app_login_log_view as
select b.id,
       b.ms_response,
       p.email,
       p.first_name,
       p.last_name,
       p.username,
       b.project_name,
       b.person_id,
       b.login_time,
       b.company_id,
       b.isms_login
from app_login_log b
left join person p on p.person_id = b.person_id;

-- dapper:SELMELIN.Data/src/Repositories/Classes/CAT/Assign_CAT_To_Entities_Repository.cs
create view assign_cat_to_entities_view as
select b.id,
       b.assignment_title,
       b.cat_to_assign,
       b.teams_target,
       b.notified_user,
       b.users_target,
       b.valid_from,
       b.valid_to,
       c.title,
       c.code,
       c.reference_code,
       c.description,
       c.cat_group_a,
       c.cat_group_b,
       c.cat_group_c,
       c.difficulty_level,
       (select x.title from cat_group_a x where x.id = c.cat_group_a) as groupname_a,
       (select x.title from cat_group_b x where x.id = c.cat_group_b) as groupname_b,
       (select x.title from cat_group_c x where x.id = c.cat_group_c) as groupname_c,
       (select x.title from cat_difficulty_level x where x.id = c.difficulty_level) as difficultylevel_name,
       (select count(*) from cat_answer a where a.cat_setting_id = b.cat_to_assign and a.is_deleted is not true)::integer as answered,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       b.is_deleted
from cat_assign_cat_to_entities b
left join cat_setting c on c.id = b.cat_to_assign;

-- sql:SELMELIN.Data/src/PersonManager.UserImports.cs
create view bridge_exclusion_with_type as
select b.employee_code,
       b.exclucion_type,
       b.company_id
from person_bridge_exclusion b
where b.employee_code is not null and b.exclucion_type is distinct from 2
union all
select p.employee_code,
       b.exclucion_type,
       b.company_id
from person_bridge_exclusion b
join person_company_role r on r.role_id = b.object_id and r.company_id = b.company_id
join person p on p.person_id = r.person_id
where b.exclucion_type = 2 and p.employee_code is not null;

-- map:SELMELIN.POCOs/src/Campaign/CampaignTaskViewMap.cs
create view campaign_person_view as
select b.task_id,
       b.company_id,
       b.assignment_id,
       b.campaign_id,
       b.person_id,
       b.total_load,
       b.shift_id,
       b.start_date,
       b.end_date,
       b.questionnaire_id,
       b.create_user,
       b.create_date,
       b.last_user,
       b.last_update,
       b.reminder_days,
       b.is_deleted,
       (select 'data:image/png;base64,' || translate(encode(i.image_thumbnail, 'base64'), E'\n', '') from person_image i where i.person_id = b.person_id order by i.image_id desc limit 1) as image,
       (select trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) from person p where p.person_id = b.person_id) as full_name
from campaign_task b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/CAT/CATGroup_A_Repository.cs, dapper:SELMELIN.Data/src/Repositories/Classes/CAT/CATGroup_B_Repository.cs, dapper:SELMELIN.Data/src/Repositories/Classes/CAT/CATGroup_C_Repository.cs
-- The CAT tests (cat_setting, where CATSettingRepository.UpsertCAT saves them) with the question groups they use, so
-- deleting a group that a test not deleted uses is refused; the C group repository reads its column as cat_group__c.
create view cat as
select b.id,
       b.cat_group_a,
       b.is_deleted,
       b.cat_group_b,
       b.cat_group_c as cat_group__c
from cat_setting b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/CAT/CATAnswerDetailsRepository.cs, dapper:SELMELIN.Data/src/Repositories/Classes/CAT/CATAnswersRepository.cs
create view cat_answer_details_view as
select b.id,
       b.id as answer,
       b.person_id,
       b.start_datetime,
       b.end_datetime,
       b.total_score::integer as score,
       b.total_score_virtual::integer as total_score_virtual,
       trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) as person_name,
       b.end_datetime as answered_date,
       to_char(b.end_datetime - b.start_datetime, 'HH24:MI:SS') as answerd_duration,
       b.cat_setting_id,
       b.company_id,
       b.is_deleted,
       b.total_score::integer as total_score,
       p.username,
       trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) as person_fullname,
       p.employee_code,
       to_char(b.end_datetime - b.start_datetime, 'HH24:MI:SS') as duration,
       b.completion_status
from cat_answer b
left join person p on p.person_id = b.person_id;

-- dapper:SELMELIN.Data/src/Repositories/Classes/CAT/CATAnswersRepository.cs
create view cat_answer_view as
select b.id,
       b.id as cat_id,
       null::integer as cat_title,
       b.valid_from as start_date,
       b.valid_to as end_date,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       b.is_deleted,
       b.title,
       b.code,
       b.reference_code,
       b.description,
       b.cat_group_a,
       b.cat_group_b,
       b.cat_group_c,
       (select x.title from cat_group_a x where x.id = b.cat_group_a) as groupname_a,
       (select x.title from cat_group_b x where x.id = b.cat_group_b) as groupname_b,
       (select x.title from cat_group_c x where x.id = b.cat_group_c) as groupname_c,
       (select count(*) from cat_answer a where a.cat_setting_id = b.id and a.is_deleted is not true)::integer as total_question_answered,
       null::text as que_description,
       null::text as choice_description,
       null::boolean as is_ticked
from cat_setting b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/CAT/CATAnswersRepositoryHistory.cs
create view cat_answer_view_history as
select a.id,
       a.cat_setting_id as cat_id,
       null::integer as cat_title,
       b.valid_from as start_date,
       b.valid_to as end_date,
       a.create_date,
       a.create_user,
       a.last_update,
       a.last_user,
       a.company_id,
       a.is_deleted,
       b.title,
       b.code,
       b.reference_code,
       b.description,
       b.cat_group_a,
       b.cat_group_b,
       b.cat_group_c,
       (select x.title from cat_group_a x where x.id = b.cat_group_a) as groupname_a,
       (select x.title from cat_group_b x where x.id = b.cat_group_b) as groupname_b,
       (select x.title from cat_group_c x where x.id = b.cat_group_c) as groupname_c,
       a.total_question_answered,
       null::text as que_description,
       null::text as choice_description,
       null::boolean as is_ticked,
       a.person_id
from cat_answer a
join cat_setting b on b.id = a.cat_setting_id;

-- dapper:SELMELIN.Data/src/Repositories/Classes/CAT/QuestionLibraryRepository.cs
create view cat_question_library_view as
select b.id,
       b.title,
       b.description,
       b.library_group,
       b.library_group_b,
       b.library_group_c,
       b.difficulty_level,
       b.code,
       b.reference_code,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       b.is_deleted,
       b.is_active_record,
       (select x.title from cat_question_library_group_a x where x.id = b.library_group) as groupname,
       (select x.title from cat_question_library_group_b x where x.id = b.library_group_b) as groupname_b,
       (select x.title from cat_question_library_group_c x where x.id = b.library_group_c) as groupname_c,
       (select x.title from cat_difficulty_level x where x.id = b.difficulty_level) as difficultylevel,
       (select g.question_library_code_prefix from cat_code_generation_setting g order by g.id limit 1) as question_library_code_prefix,
       (select g.question_library_last_seq_no::text from cat_code_generation_setting g order by g.id limit 1) as question_library_last_seq_no,
       b.last_seq,
       b.auto_generate_code,
       (select count(*) from cat_question_add_library l where l.library_id = b.id and l.is_deleted is not true)::integer as library_count
from cat_question_library b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/CAT/CATQuestionRepository.cs
create view cat_question_view as
select b.id,
       b.que_description,
       b.code,
       b.reference_code,
       b.que_hint_text,
       b.que_comment,
       b.que_type,
       b.que_group_a,
       b.que_group_b,
       b.que_group_c,
       b.difficulty_level,
       (select l.library_id from cat_question_add_library l where l.cat_que_id = b.id and l.is_deleted is not true order by l.id limit 1) as library_id,
       b.library,
       b.is_active,
       b.is_randomize,
       b.combination_score,
       (select x.title from cat_question_group_a x where x.id = b.que_group_a) as groupname_a,
       (select x.title from cat_question_group_b x where x.id = b.que_group_b) as groupname_b,
       (select x.title from cat_question_group_c x where x.id = b.que_group_c) as groupname_c,
       (select x.title from cat_difficulty_level x where x.id = b.difficulty_level) as difficultylevel_name,
       b.question_code_prefix,
       b.question_last_seq_no,
       b.last_seq,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       b.is_deleted,
       b.description,
       b.comment,
       b.default_point,
       b.correct_flag,
       b.question_id,
       b.choice_id,
       b.auto_generate_code,
       b.choices_flag,
       b.store_item
from cat_question b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/CAT/CATSettingRepository.cs
create view cat_setting_view as
select b.id,
       b.title,
       b.code,
       b.reference_code,
       b.description,
       b.cat_group_a,
       b.cat_group_b,
       b.cat_group_c,
       b.difficulty_level,
       b.is_active,
       b.valid_from,
       b.valid_to,
       (select x.title from cat_group_a x where x.id = b.cat_group_a) as groupname_a,
       (select x.title from cat_group_b x where x.id = b.cat_group_b) as groupname_b,
       (select x.title from cat_group_c x where x.id = b.cat_group_c) as groupname_c,
       (select x.title from cat_difficulty_level x where x.id = b.difficulty_level) as difficultylevel_name,
       b.cat_code_prefix,
       b.cat_last_seq_no,
       b.last_seq,
       b.auto_generate_code,
       b.re_answer,
       b.re_answer_allowence_type,
       b.re_answer_allowence_limit,
       b.no_of_questions,
       b.time_allowed,
       b.starting_action,
       b.starting_level,
       b.scoring_methods,
       b.min_threshold,
       b.min_value,
       b.max_threshold,
       b.max_value,
       b.reference_max_points,
       b.is_reference_max_points,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       b.is_deleted
from cat_setting b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/CAT/Temp_CATQuestionRepository.cs
create view cat_temp_question_view as
select b.id,
       b.que_description,
       b.code,
       b.reference_code,
       b.que_hint_text,
       b.que_type,
       b.que_group_a,
       b.que_group_b,
       b.que_group_c,
       b.difficulty_level,
       (select l.library_id from cat_temp_question_add_library l where l.cat_que_id = b.id and l.is_deleted is not true order by l.id limit 1) as library_id,
       b.library,
       b.is_active,
       b.is_randomize,
       (select x.title from cat_question_group_a x where x.id = b.que_group_a) as groupname_a,
       (select x.title from cat_question_group_b x where x.id = b.que_group_b) as groupname_b,
       (select x.title from cat_question_group_c x where x.id = b.que_group_c) as groupname_c,
       (select x.title from cat_difficulty_level x where x.id = b.difficulty_level) as difficultylevel_name,
       (select g.question_code_prefix from cat_code_generation_setting g order by g.id limit 1) as question_code_prefix,
       (select g.question_last_seq_no::text from cat_code_generation_setting g order by g.id limit 1) as question_last_seq_no,
       null::text as last_seq,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       b.is_deleted,
       b.description,
       b.comment,
       b.default_point,
       b.correct_flag,
       b.question_id,
       b.choice_id,
       null::text as auto_generate_code,
       b.choices_flag
from cat_temp_question b;

-- map:SELMELIN.POCOs/src/Company/CompanyNoWorkDays.cs, sql:SELMELIN.Data/src/CompanyManager.OperatingHoursAndNoWorkDays.cs
create view company_noworkdays_view as
select b.date,
       to_char(b.date, 'DD/MM/YYYY') as date_string,
       b.description,
       b.company_id
from company_noworkdays b;

-- map:SELMELIN.POCOs/src/RalreTroParamViewMap.cs
create view company_oil_params_view as
select b.param_id,
       (select x.port_description from company_ports x where x.port_id = b.port_id) as port_description,
       (select x.oiler_description from company_oiler x where x.oiler_id = b.oiler_id) as oiler_description,
       (select x.fuel_description from company_fuel_type x where x.fuel_id = b.fuel_id) as fuel_description,
       b.param_value,
       b.param_code,
       b.company_id,
       b.rule_period_id,
       b.enabled
from company_oil_param b;

-- map:SELMELIN.POCOs/src/CompanyPoiAnswerHeader.cs
create view company_poi_answer_header_view as
select b.questionnaire_id,
       (select q.title from questionnaire q where q.questionnaire_id = b.questionnaire_id) as title,
       b.questionnaire_answer_id as answer_id,
       (select trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) from person p where p.person_id = b.person_id) as person_answered,
       b.create_date,
       b.date_finished,
       b.finished,
       b.poi_id,
       b.poi_id as company_poi_id,
       b.is_deleted
from questionnaire_answer b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/CompanyPoiRepository.cs, map:SELMELIN.POCOs/src/PoiDetail.cs
create view company_poi_detail_view as
select b.id,
       b.company_id,
       b.latitude,
       b.longitude,
       b.type,
       b.deleted,
       b.address,
       b.description,
       b.name,
       b.phone,
       b.afm,
       b.doy,
       (select t.type_name from company_poi_type t where t.id = b.type) as type_name,
       b.last_date,
       b.last_user,
       b.create_date,
       b.create_user,
       b.parametre_1,
       b.parametre_2,
       b.parametre_3,
       b.parametre_4,
       b.parametre_5,
       b.parametre_6,
       b.parametre_7,
       b.parametre_8,
       b.parametre_9,
       b.parametre_10,
       b.parametre_11,
       b.parametre_12,
       b.parametre_13,
       b.parametre_14,
       b.parametre_15,
       b.parametre_16,
       b.parametre_17,
       b.parametre_18,
       b.parametre_19,
       b.parametre_20,
       b.mobile_id,
       b.code,
       b.comments,
       b.municipality,
       b.area,
       b.district,
       (select trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) from person p where p.person_id = b.create_user) as create_user_name,
       (select trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) from person p where p.person_id = b.last_user) as last_update_user_name,
       b.brand,
       b.aware,
       b.postal_code
from company_poi b;

-- map:SELMELIN.POCOs/src/RalreTroArchiveViewPOCO.cs, map:SELMELIN.POCOs/src/RalreTroFuelPriceMap.cs
create view company_ralretro_archive_view as
select b.reference_date,
       b.rule_code,
       (select x.port_description from company_ports x where x.port_id = b.port_id) as port_description,
       (select x.oiler_description from company_oiler x where x.oiler_id = b.oiler_id) as oiler_description,
       (select x.fuel_description from company_fuel_type x where x.fuel_id = b.fuel_id) as fuel_description,
       b.fixing_price,
       b.gas_oil_price,
       b.fuel_hs_price,
       b.fuel_ls_price,
       b.rule_result_dollar,
       b.rule_result_euro,
       b.company_id,
       b.ifo_180_ls_price,
       b.mgo_01_ld_price
from company_ralretro_archive b;

-- map:SELMELIN.POCOs/src/Company/CompanyStoreAreaStoresWithCompany.cs
create view company_store_area_store_view as
select b.store_area_id,
       b.store_id,
       b.create_user,
       b.create_datetime,
       b.last_user,
       b.last_updatetime,
       (select a.company_id from company_store_area a where a.store_area_id = b.store_area_id) as company_id
from company_store_area_stores b;

-- map:SELMELIN.POCOs/src/Company/StoreArea.cs
create view company_store_area_view as
select b.store_area_id,
       b.company_id,
       b.area_code,
       b.description,
       b.create_user,
       b.create_datetime,
       b.last_user,
       b.last_updatetime,
       b.comment,
       (select string_agg(s.store_code, ', ' order by s.store_code) from company_store_area_stores x join company_stores s on s.store_id = x.store_id where x.store_area_id = b.store_area_id) as teams_code,
       (select string_agg(s.description, ', ' order by s.store_code) from company_store_area_stores x join company_stores s on s.store_id = x.store_id where x.store_area_id = b.store_area_id) as teams_descriptions
from company_store_area b;

-- map:SELMELIN.POCOs/src/Company/CompanyStoreGroup.cs
create view company_store_group_view as
select b.store_group_id,
       b.company_id,
       b.group_code,
       b.description,
       b.create_user,
       b.create_datetime,
       b.last_user,
       b.last_updatetime,
       b.comment,
       (select string_agg(s.store_code, ', ' order by s.store_code) from company_store_group_stores x join company_stores s on s.store_id = x.store_id where x.store_group_id = b.store_group_id) as teams_code,
       (select string_agg(s.description, ', ' order by s.store_code) from company_store_group_stores x join company_stores s on s.store_id = x.store_id where x.store_group_id = b.store_group_id) as teams_descriptions
from company_store_group b;

-- map:SELMELIN.POCOs/src/CompanyStoreOperatingHours.cs
create view company_store_operating_hours_area_view as
select b.table_id,
       a.store_area_id,
       a.store_area_id as area_id,
       b.company_id,
       b.store_id,
       b.operating_date,
       b.interval_start_hour,
       b.interval_start_minute,
       b.interval_end_hour,
       b.interval_end_minute,
       b.create_user,
       b.last_user,
       b.create_date,
       b.last_update,
       trim(to_char(b.operating_date, 'Day')) as nameday
from company_store_operating_hours b
left join company_store_area_stores a on a.store_id = b.store_id;

-- map:SELMELIN.POCOs/src/CompanyStoreOperatingHoursToExcel.cs, sql:SELMELIN.Data/src/CompanyManager.OperatingHoursAndNoWorkDays.cs
create view company_store_operating_hours_view as
select (select s.store_code from company_stores s where s.store_id = b.store_id) as store_code,
       to_char(b.operating_date, 'DD/MM/YYYY') as operating_date_string,
       lpad(b.interval_start_hour::text, 2, '0') || ':' || lpad(b.interval_start_minute::text, 2, '0') || ' - ' || lpad(b.interval_end_hour::text, 2, '0') || ':' || lpad(b.interval_end_minute::text, 2, '0') as operating_hours,
       b.operating_date,
       a.store_area_id as area_id,
       trim(to_char(b.operating_date, 'Day')) as nameday,
       b.store_id,
       b.company_id
from company_store_operating_hours b
left join company_store_area_stores a on a.store_id = b.store_id;

-- map:SELMELIN.POCOs/src/CompanyPOCOs.cs
create view company_store_view as
select b.store_id,
       b.company_id,
       b.store_code,
       b.description,
       b.create_user,
       b.create_date,
       b.create_time,
       b.last_user,
       b.last_update,
       b.last_time,
       b.location_id,
       b.location_descr,
       g.store_group_id,
       b.active
from company_stores b
left join company_store_group_stores g on g.store_id = b.store_id;

-- dapper:SELMELIN.Data/src/TeamWallPostCommentViewRepo.cs
create view company_store_wall_post_comment_view as
select b.comment_id,
       b.comment,
       b.wall_post_id,
       b.create_user,
       (select trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) from person p where p.person_id = b.create_user) as create_user_description,
       b.create_date,
       b.last_user,
       (select trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) from person p where p.person_id = b.last_user) as last_user_description,
       b.last_update,
       b.company_id,
       b.is_deleted
from company_store_wall_post_comment b;

-- dapper:SELMELIN.Data/src/TeamWallPostViewRepo.cs
create view company_store_wall_post_view as
select b.post_id,
       b.team_id,
       b.post_header,
       b.post_body,
       b.post_source_media,
       b.media_post_url,
       b.media_post_id,
       b.media_post_date,
       b.post_rating,
       b.create_user,
       (select trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) from person p where p.person_id = b.create_user) as create_user_description,
       b.create_date,
       b.last_user,
       (select trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) from person p where p.person_id = b.last_user) as last_user_description,
       b.last_update,
       b.company_id,
       b.is_deleted
from company_store_wall_post b;

-- dapper:SELMELIN.Data/src/Repositories/TaskActionRepository.cs
create view company_task_action_store_data_view as
select lpad(t.task_id::text, 8, '0') as "TaskCode",
       t.title as "TaskTitle",
       t.status::text as "Status",
       t.assignment_type::text as "AssignmentType",
       t.priority::text as "Priority",
       d.description as "Department",
       t.start_date as "StartDate",
       t.deadline as "DueDate",
       t.company_id,
       t.task_action_header_id,
       case when coalesce(t.parent_task_id, 0) <> 0 then lpad(t.parent_task_id::text, 8, '0') end as "ParentTaskCode",
       t.parent_task_id,
       (select string_agg(p.first_name || ' ' || p.last_name, ', ')
          from company_task_assignee a join person p on p.person_id = a.person_id
         where a.task_id = t.task_id) as "Assignee",
       t.completion_number as "CompletionNumber",
       t.estimated_time as "EstimatedTime",
       t.completion_type::text as "CompletionType",
       t.visible_from as "VisibleFromDate",
       t.required_file_type as "RequiredFileTypes",
       t.calculated_actual_time,
       t.user_actual_time as "ActualTime",
       h.title as "Action",
       s.description as "Store",
       t.store_id,
       t.quick_response,
       exists (select 1 from company_task_not_doable_reason nd where nd.task_id = t.task_id) as marked_cannot_be_done_once,
       t.last_update,
       t.completion_date
from company_task t
join task_action_header h on h.task_action_id = t.task_action_header_id
left join company_stores s on s.store_id = t.store_id
left join company_department d on d.id = t.department;

-- dapper:SELMELIN.Data/src/Repositories/TaskRepository.AssigneesAndSubtasks.cs, dapper:SELMELIN.Data/src/Repositories/TaskRepository.TaskDetails.cs, dapper:SELMELIN.Data/src/Repositories/TaskRepository.TaskDataAndSaving.cs
create view company_task_assignee_full as
select b.task_id,
       b.record_id,
       b.person_id,
       t.store_id,
       p.first_name,
       p.last_name,
       p.employee_code,
       i.image_thumbnail,
       b.create_date,
       b.last_update,
       b.create_user,
       b.last_user,
       b.company_id,
       r.role_id as position_id,
       r.code,
       r.description,
       null::integer as related_task_id,
       t.title,
       b.person_id as assignee_id,
       coalesce(t.parent_task_id, 0) = 0 as is_parent,
       coalesce(t.parent_task_id, 0) <> 0 as is_subtask
from company_task_assignee b
left join company_task t on t.task_id = b.task_id
left join person p on p.person_id = b.person_id
left join lateral (select pi.image_thumbnail from person_image pi where pi.person_id = b.person_id order by pi.image_id desc limit 1) i on true
left join lateral (select cr.role_id, cr.code, cr.description from company_store_users u join company_role cr on cr.role_id = u.role_id
                   where u.user_id = b.person_id and u.store_id = t.store_id order by u.role_id limit 1) r on true;

-- dapper:SELMELIN.Data/src/Repositories/TaskRepository.TaskDataAndSaving.cs
create view company_task_back_full as
select t.questionnaire_id,
       t.task_id,
       t.title,
       t.description,
       t.priority,
       t.status,
       t.assignment_type,
       t.department,
       d.description as department_description,
       t.start_date,
       t.deadline,
       t.release_date,
       t.create_date,
       t.create_user,
       t.last_update,
       t.last_user,
       t.parent_task_id,
       t.company_id,
       coalesce(s.description, t.store_description) as store_description,
       s.store_code,
       t.store_id,
       t.dropbox_taken,
       t.is_new,
       t.completion_number,
       t.visible_from,
       t.task_action_header_id,
       h.title as task_action_header_title,
       h.finalize_date,
       cs.schedule_id,
       cs.title as schedule_title,
       null::text as employee_code,
       t.is_personal_task,
       t.file_uploaded,
       t.allow_subtask_creation,
       t.allow_main_reassignment,
       t.allow_completion_steping,
       t.is_sent_to_gatekeeper,
       t.completion_type,
       t.required_file_type,
       t.estimated_time,
       t.calculated_actual_time,
       t.user_actual_time,
       coalesce(t.user_actual_time, t.calculated_actual_time) as actual_time,
       t.requires_review,
       (select string_agg(r.role_id::text, ',') from task_action_reviewer r where r.task_action_id = t.task_action_header_id) as review_roles,
       t.quick_response,
       exists (select 1 from company_task c where c.parent_task_id = t.task_id) as has_subtasks,
       q.title as questionnaire_title
from company_task t
left join company_department d on d.id = t.department
left join company_stores s on s.store_id = t.store_id
left join task_action_header h on h.task_action_id = t.task_action_header_id
left join company_cron_schedule cs on cs.schedule_id = h.recurrence_schedule
left join questionnaire q on q.questionnaire_id = t.questionnaire_id;

-- dapper:SELMELIN.Data/src/Repositories/TaskRepository.TaskDetails.cs, dapper:SELMELIN.Data/src/Repositories/TaskRepository.TaskDataAndSaving.cs
create view company_task_comment_full as
select c.record_id,
       c.task_id,
       c.person_id,
       c.comment,
       c.type_id,
       c.type_name,
       c.create_date,
       c.create_user,
       c.last_update,
       c.last_user,
       c.company_id,
       coalesce(c.is_deleted, false) as is_deleted,
       p.first_name,
       p.last_name,
       i.image_thumbnail
from company_task_comment c
left join person p on p.person_id = c.person_id
left join lateral (select pi.image_thumbnail from person_image pi where pi.person_id = c.person_id order by pi.image_id desc limit 1) i on true;

-- dapper:SELMELIN.Data/src/Repositories/TaskRepository.TaskDetails.cs, dapper:SELMELIN.Data/src/Repositories/TaskRepository.TaskDataAndSaving.cs
create view company_task_eligible_assignee_full as
select b.record_id,
       b.task_id,
       b.person_id,
       p.first_name,
       p.last_name,
       p.employee_code,
       i.image_thumbnail,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       r.role_id as position_id,
       r.code,
       r.description,
       t.store_id
from company_task_eligible_assignee b
left join company_task t on t.task_id = b.task_id
left join person p on p.person_id = b.person_id
left join lateral (select pi.image_thumbnail from person_image pi where pi.person_id = b.person_id order by pi.image_id desc limit 1) i on true
left join lateral (select cr.role_id, cr.code, cr.description from company_store_users u join company_role cr on cr.role_id = u.role_id
                   where u.user_id = b.person_id and u.store_id = t.store_id order by u.role_id limit 1) r on true;

-- dapper:SELMELIN.Data/src/Repositories/TaskRepository.TaskDetails.cs
create view company_task_history_full as
select h.record_id,
       h.task_id,
       h.person_id,
       h.action_date,
       h.action_type,
       h.extras,
       h.company_id,
       p.first_name,
       p.last_name,
       t.code
from company_task_history h
left join person p on p.person_id = h.person_id
left join sys_mytask_action_type t on t.action_id = h.action_type;

-- dapper:SELMELIN.Data/src/Repositories/TaskRepository.TaskDetails.cs, dapper:SELMELIN.Data/src/Repositories/TaskRepository.ApiAndAttachments.cs, dapper:SELMELIN.Data/src/Repositories/TaskRepository.cs, validate
create view company_task_view as
select b.task_action_header_id,
       b.task_id,
       b.visible_from,
       b.company_id,
       b.parent_task_id,
       b.is_personal_task,
       b.file_uploaded,
       b.questionnaire_id,
       b.is_new,
       b.required_file_type,
       b.completion_type,
       b.allow_subtask_creation,
       b.allow_main_reassignment,
       b.completion_number,
       b.title,
       b.description,
       b.limitations,
       b.status,
       b.assignment_type,
       b.priority,
       b.tags,
       b.start_date,
       b.deadline,
       b.release_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.store_id,
       b.estimated_time,
       b.task_template_id,
       b.requires_review,
       b.user_actual_time,
       b.is_sent_to_gatekeeper,
       b.dropbox_taken,
       b.task_type,
       (select s.description from company_stores s where s.store_id = b.store_id) as store_description,
       b.created_by_answer_id,
       b.base_task_template_id,
       b.is_pinned,
       b.allow_completion_steping,
       b.calculated_actual_time,
       b.department,
       b.quick_response,
       b.has_different_assignee,
       b.platformname,
       b.completion_date,
       b.first_time_openned,
       b.create_date
from company_task b;

-- sql:SELMELIN.Data/src/CompanyManager.StoresAndPersonRoles.cs
create view company_team_wall_profile_view as
select b.store_code,
       b.description as store_description,
       count(p.post_id)::integer as total_posts,
       count(p.post_id) filter (where p.create_date between q.datefrom and q.dateto)::integer as quarter_posts,
       coalesce(sum(p.post_rating) * 1.0 / nullif(count(p.post_id), 0), 0) as average_total_rating,
       coalesce(sum(p.post_rating) filter (where p.create_date between q.datefrom and q.dateto) * 1.0
                / nullif(count(p.post_id) filter (where p.create_date between q.datefrom and q.dateto), 0), 0) as average_quarter_rating,
       b.company_id
from company_stores b
left join company_store_wall_post p on p.team_id = b.store_id and p.is_deleted = false
left join lateral (select datefrom, dateto from company_fiscal_periods f
                   where f.company_id = b.company_id and f.datefrom <= now() and f.dateto >= now() and f.period_code like '%Q%'
                   order by f.period_id desc limit 1) q on true
group by b.store_id, b.store_code, b.description, b.company_id, q.datefrom, q.dateto;

-- dapper:SELMELIN.Data/src/Repositories/Classes/TicketAssigneeRepository.cs
create view company_ticket_assignee_view as
select b.ticket_id,
       b.company_id,
       b.record_id,
       b.person_id,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       (select i.image_thumbnail from person_image i where i.person_id = b.person_id order by i.image_id desc limit 1) as image_thumbnail,
       p.employee_code,
       trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) as full_name
from company_ticket_assignee b
left join person p on p.person_id = b.person_id;

-- dapper:SELMELIN.Data/src/Repositories/TicketConversationRepository.cs
create view company_ticket_conversation_view as
select b.is_deleted,
       b.ticket_id,
       b.is_private,
       b.company_id,
       b.record_id,
       b.person_id,
       b.message,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       (select i.image_thumbnail from person_image i where i.person_id = b.person_id order by i.image_id desc limit 1) as image_thumbnail,
       p.employee_code,
       trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) as full_name
from company_ticket_conversation b
left join person p on p.person_id = b.person_id;

-- dapper:SELMELIN.Data/src/Repositories/Classes/TicketRepository.cs
create view company_ticket_detail_view as
select t.ticket_id,
       t.company_id,
       coalesce(t.is_deleted, false) as is_deleted,
       t.subject,
       t.description,
       t.category,
       t.status,
       t.priority,
       t.create_date,
       t.create_user,
       t.last_update,
       t.last_user,
       t.cancelled_by,
       trim(coalesce(pc.first_name, '') || ' ' || coalesce(pc.last_name, '')) as cancelled_by_full_name,
       cs.status_code as custom_status_code,
       cs.description as custom_status_description,
       cs.sys_ticket_status_id,
       t.store_id,
       t.start_date,
       t.due_date,
       t.estimated_time,
       s.description as store_description,
       c.description as category_description,
       trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) as create_user_full_name,
       p.employee_code as create_user_code,
       pi.image_thumbnail as create_user_image_thumbnail,
       a.person_id as assignee_person_id,
       trim(coalesce(pa.first_name, '') || ' ' || coalesce(pa.last_name, '')) as assignee_full_name,
       pa.employee_code as assignee_employee_code
from company_ticket t
left join person p on p.person_id = t.create_user
left join person pc on pc.person_id = t.cancelled_by
left join lateral (select i.image_thumbnail from person_image i where i.person_id = t.create_user order by i.image_id limit 1) pi on true
left join company_stores s on s.store_id = t.store_id
left join company_ticket_category c on c.category_id = t.category
left join company_ticket_status cs on cs.custom_status_id = t.status
left join lateral (select x.person_id from company_ticket_assignee x where x.ticket_id = t.ticket_id order by x.record_id limit 1) a on true
left join person pa on pa.person_id = a.person_id;

-- dapper:SELMELIN.Data/src/Repositories/Classes/SearchTicketRepository.cs, dapper:SELMELIN.Data/src/TicketParamsRepository.cs
create view company_ticket_params_view as
select (select m.title from master_list_item m where m.id = b.master_list_parametre_1) as master_list_title_1,
       (select m.title from master_list_item m where m.id = b.master_list_parametre_2) as master_list_title_2,
       (select m.title from master_list_item m where m.id = b.master_list_parametre_3) as master_list_title_3,
       (select m.title from master_list_item m where m.id = b.master_list_parametre_4) as master_list_title_4,
       (select m.title from master_list_item m where m.id = b.master_list_parametre_5) as master_list_title_5,
       (select m.title from master_list_item m where m.id = b.master_list_parametre_6) as master_list_title_6,
       (select m.title from master_list_item m where m.id = b.master_list_parametre_7) as master_list_title_7,
       (select m.title from master_list_item m where m.id = b.master_list_parametre_8) as master_list_title_8,
       (select m.title from master_list_item m where m.id = b.master_list_parametre_9) as master_list_title_9,
       (select m.title from master_list_item m where m.id = b.master_list_parametre_10) as master_list_title_10,
       b.ticket_id,
       b.company_id,
       b.text_parametre_1,
       b.text_parametre_2,
       b.text_parametre_3,
       b.text_parametre_4,
       b.text_parametre_5,
       b.text_parametre_6,
       b.text_parametre_7,
       b.text_parametre_8,
       b.text_parametre_9,
       b.text_parametre_10,
       b.decimal_parametre_1,
       b.decimal_parametre_2,
       b.decimal_parametre_3,
       b.decimal_parametre_4,
       b.decimal_parametre_5,
       b.decimal_parametre_6,
       b.decimal_parametre_7,
       b.decimal_parametre_8,
       b.decimal_parametre_9,
       b.decimal_parametre_10,
       b.int_parametre_1,
       b.int_parametre_2,
       b.int_parametre_3,
       b.int_parametre_4,
       b.int_parametre_5,
       b.int_parametre_6,
       b.int_parametre_7,
       b.int_parametre_8,
       b.int_parametre_9,
       b.int_parametre_10,
       b.master_list_parametre_1,
       b.master_list_parametre_2,
       b.master_list_parametre_3,
       b.master_list_parametre_4,
       b.master_list_parametre_5,
       b.master_list_parametre_6,
       b.master_list_parametre_7,
       b.master_list_parametre_8,
       b.master_list_parametre_9,
       b.master_list_parametre_10,
       b.datetime_parametre_1,
       b.datetime_parametre_2,
       b.datetime_parametre_3,
       b.datetime_parametre_4,
       b.datetime_parametre_5,
       b.datetime_parametre_6,
       b.datetime_parametre_7,
       b.datetime_parametre_8,
       b.datetime_parametre_9,
       b.datetime_parametre_10,
       b.create_date,
       b.last_update,
       b.create_user,
       b.last_user
from company_ticket_params b;

-- map:SELMELIN.POCOs/src/CompanyUsersMobileDevices.cs
create view companyusersmobiledevicessearch as
select d.table_id,
       d.person_id,
       d.company_id,
       p.first_name,
       p.last_name,
       p.username,
       case when p.employee_code ~ '^[0-9]+$' then p.employee_code::integer end as employee_code,
       d.imei,
       d.phone,
       d.mobile,
       d.comments,
       d.is_active,
       d.create_date,
       d.last_update
from company_user_mobile_devices d
left join person p on p.person_id = d.person_id;

-- dapper:SELMELIN.Data/src/Repositories/TaskActionDetailsRepository.cs, dapper:SELMELIN.Data/src/Repositories/TaskActionRepository.cs, sql:SELMELIN.Data/src/PersonManager.PermissionsAndRoleUsers.cs, sql:SELMELIN.Data/src/listManager.AssigneesPersonsAndStores.cs, sql:SELMELIN.Data/src/listManager.StoreUsersPoisAndShifts.cs
create view eligible_mytasks_targets as
select r.description as role_description,
       su.role_id,
       su.user_id as person_id,
       su.store_id,
       su.company_id,
       s.description as store_description,
       a.store_area_id,
       a.area_code as store_area_code,
       a.description as store_area_description,
       s.store_code,
       p.employee_code as person_code,
       trim(coalesce(p.employee_code || ' ', '') || coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) as person_description,
       (select string_agg(x.attribute_id::text, ',' order by x.attribute_id) from person_company_attribute x where x.person_id = su.user_id) as attribute_ids,
       r.code as role_code,
       (select string_agg(g.store_group_id::text, ',' order by g.store_group_id) from company_store_group_stores g where g.store_id = su.store_id) as store_group_ids
from company_store_users su
join person p on p.person_id = su.user_id
join company_stores s on s.store_id = su.store_id
join company_role r on r.role_id = su.role_id
left join company_store_area a on a.store_area_id = (select min(x.store_area_id) from company_store_area_stores x where x.store_id = su.store_id);

-- dapper:SELMELIN.Data/src/EreceiptsRepo.cs
create view ereceipt_view as
select r.e_receipt_id,
       r.e_receipt_doc_num::text as doc_number,
       r.e_receipt_email as target_email,
       r.e_receipt_pdf_location as source_file_name,
       r.e_receipt_status as status,
       r.e_receipt_customer_code as customer_code,
       r.e_receipt_date_sent as actual_send_date,
       null::text as status_reason,
       r.audit_date as requested_sent_date,
       r.e_receipt_type as receipt_type,
       r.is_deleted
from e_receipt r;

-- dapper:SELMELIN.Data/src/Repositories/Classes/Magazine/Event/EventCalendarRepository.cs, dapper:SELMELIN.Data/src/Repositories/TaskActionFlightplanRepository.cs
create view flightplan_per_month_export_v1_view as
select b.company_id,
       b.start_date,
       b.task_action_id,
       b.recurrence_schedule,
       (select s.description from company_stores s where s.store_id = t.store_id) as "Store",
       (select c.description from task_action_category c where c.id = b.category) as "Category",
       b.title,
       t.store_id as "StoreID",
       b.base_schedule_action_id,
       b.due_date,
       b.last_recurrence_date,
       b.date_iteration_type,
       (select c.cron_trigger from company_cron_schedule c where c.schedule_id = b.recurrence_schedule) as cron_trigger,
       (select c.yearly_count from company_cron_schedule c where c.schedule_id = b.recurrence_schedule) as yearly_count
from task_action_header b
left join (select distinct task_action_header_id, store_id from company_task) t on t.task_action_header_id = b.task_action_id;

-- map:SELMELIN.POCOs/src/Tasks/TaskActionOverviewViews.cs
create view gk_approvals_view as
select b.task_action_id,
       b.company_id
from task_action_header b
where b.status = 20;

-- map:SELMELIN.POCOs/src/GoogleReviewsMap.cs
create view google_place_reviews_view as
select b.image,
       b.name,
       b.review,
       b.url,
       b.language,
       b.rating,
       b.time_description,
       b.placeid
from google_reviews b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/LoyaltyRewardItemRepository.cs, dapper:SELMELIN.Data/src/Repositories/Classes/LoyaltyRewardItemViewRepository.cs, sql:SELMELIN.Data/src/Services/LoyaltyService.cs
create view loyalty_reward_item_view as
select b.reward_item_id,
       b.code,
       b.title,
       b.description,
       b.points_cost,
       b.stock_ammount,
       b.create_user,
       b.create_date,
       b.last_user,
       b.last_update,
       b.company_id,
       b.is_deleted,
       null::integer as allowed_quantity,
       null::numeric as points_needed,
       (select trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) from person p where p.person_id = b.create_user) as create_user_description,
       (select trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) from person p where p.person_id = b.last_user) as last_user_description
from loyalty_reward_item b;

-- dapper:SELMELIN.Data/src/LoyaltyRewardRequestViewRepository.cs
create view loyalty_reward_request_view as
select b.reward_request_id,
       b.loyalty_id,
       b.person_id,
       p.username,
       p.first_name,
       p.last_name,
       f.tin,
       f.company_title,
       f.contact_manager,
       f.contact_number,
       f.contact_email,
       b.reward_item_id,
       i.title as description,
       i.points_cost,
       (select coalesce(sum(t.amount), 0) from loyalty_transaction t
         where t.person_id = b.person_id and t.company_id = b.company_id) as balance,
       b.quantity,
       b.resolved,
       b.resolution_status,
       b.create_date,
       b.last_update,
       b.company_id
from loyalty_reward_request b
left join loyalty_reward_item i on i.reward_item_id = b.reward_item_id
left join person p on p.person_id = b.person_id
left join lateral (select e.* from loyalty_user_entry_form e where e.loyalty_id = b.loyalty_id and e.company_id = b.company_id order by e.form_id desc limit 1) f on true;

-- dapper:SELMELIN.Data/src/Repositories/Classes/LoyaltyTransactionRepository.cs, dapper:SELMELIN.Data/src/Repositories/Classes/LoyaltyUserAccountRepository.cs
create view loyalty_transaction_view as
select b.person_id,
       b.company_id,
       b.issued_on,
       b.transaction_id,
       b.loyalty_id,
       b.amount,
       b.issued_by,
       (select trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) from person p where p.person_id = b.issued_by) as issued_by_description,
       b.authorized_by,
       b.authorized_on,
       b.point_attribution_batch_id,
       b.transaction_type
from loyalty_transaction b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/LoyaltyUserAccountRepository.cs
create view loyalty_user_profile as
select lp.loyalty_code as loyalty_id,
       p.username,
       coalesce(f.first_name, p.first_name) as first_name,
       coalesce(f.last_name, p.last_name) as last_name,
       lp.person_id,
       f.company_title,
       f.contact_number,
       coalesce((select round(sum(t.amount), 3) from loyalty_transaction t where t.person_id = lp.person_id and t.company_id = cp.company_id), 0) as balance,
       cp.company_id,
       f.tin,
       f.tax_auth,
       f.profession,
       f.addr_city,
       f.addr_postal_code,
       f.addr_road_name,
       f.addr_road_number,
       f.contact_manager,
       f.contact_email
from loyalty_person lp
join person p on p.person_id = lp.person_id
join company_people cp on cp.person_id = lp.person_id
left join lateral (select e.* from loyalty_user_entry_form e where e.loyalty_id = lp.loyalty_code and e.company_id = cp.company_id order by e.form_id desc limit 1) f on true;

-- dapper:SELMELIN.Data/src/Repositories/Classes/Magazine/ArticleCommentRepository.cs
create view mag_article_comments_view as
select c.id,
       c.article_id,
       c.description,
       c.display_name,
       coalesce(c.display_image, pi.image_thumbnail) as display_image,
       c.status,
       c.parent_id,
       c.rating,
       a.title as article_name,
       ac.description as category_name,
       c.create_date as comment_time,
       c.create_date,
       c.create_user,
       c.last_update,
       c.last_user,
       c.company_id,
       c.is_deleted,
       p.skin_type,
       case when p.birthdate ~ '^\d{4}-\d{2}-\d{2}' then left(p.birthdate, 10)::date end as birthdate,
       p.age
from mag_article_comment c
left join mag_article a on a.id = c.article_id
left join mag_article_category ac on ac.id = a.category_id
left join person p on p.person_id = c.create_user
left join lateral (select i.image_thumbnail from person_image i where i.person_id = c.create_user order by i.image_id desc limit 1) pi on true;

-- dapper:SELMELIN.Data/src/Repositories/Classes/Magazine/ArticleRepository.cs
create view mag_article_view as
select b.id,
       b.title,
       b.category_id,
       (select c.description from mag_article_category c where c.id = b.category_id) as category_description,
       (select r.title from mywallet_reward_type_header r where r.id = b.reward_type_id) as reward_title,
       b.description,
       b.status,
       b.published_date,
       b.retracted_date,
       b.active,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       b.is_deleted,
       b.min_heart,
       b.min_view,
       b.article_full_name,
       b.embed_url,
       b.reward_type_id,
       b.reward_for_shearing
from mag_article b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/Magazine/ArticleCategoryRepository.cs, dapper:SELMELIN.Data/src/Repositories/Classes/Magazine/SearchCategoryRepository.cs, dapper:SELMELIN.Data/src/Repositories/Classes/MobileApp/HomePage/HomePageRepository.cs
create view mag_category_view as
select b.id,
       b.parent_id,
       b.code,
       b.description,
       b.comment,
       b."order",
       b.active,
       b.company_id,
       (select a.file_data from mag_category_attachment a where a.category_id = b.id and a.is_deleted is not true order by a.id desc limit 1) as image,
       b.is_deleted,
       b.status,
       null::text as status_label,
       (select count(*) from mag_article_category c where c.parent_id = b.id and c.is_deleted is not true)::integer as category_count,
       (select count(*) from mag_article a where a.category_id = b.id and a.is_deleted is not true)::integer as article_count,
       b.is_auto_publish,
       b.auto_publish_date,
       b.is_auto_archive,
       b.auto_archive_date,
       b.rendering_layout_template_id,
       b.category_color,
       b.title_alignment,
       b.no_columns,
       b.no_rows,
       b.image_height,
       b.image_width,
       b.render_inline,
       b.show_article_title_mobile,
       b.show_article_statistic,
       b.category_description,
       b.widget_id
from mag_article_category b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/Magazine/EventCategoryRepository.cs
create view mag_event_category_view as
select b.id,
       b.parent_id,
       b.description,
       b."order",
       b.active,
       b.company_id,
       (select a.file_data from mag_event_category_attachment a where a.event_category_id = b.id and a.is_deleted is not true order by a.id desc limit 1) as image,
       b.is_deleted,
       b.status,
       null::text as status_label,
       (select count(*) from mag_event_category c where c.parent_id = b.id and c.is_deleted is not true)::integer as category_count,
       (select count(*) from mag_event e where e.event_category_id = b.id and e.is_deleted is not true)::integer as event_count,
       b.is_auto_publish,
       b.auto_publish_date,
       b.is_auto_archive,
       b.auto_archive_date,
       b.rendering_layout_template_id,
       null::integer as widget_id
from mag_event_category b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/Magazine/Event/EventRequestRepository.cs
create view mag_event_request_view as
select b.id,
       b.title,
       b.description,
       b.approval,
       b.uname,
       b.status,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       b.is_deleted,
       b.mag_event_id,
       b.duration,
       b.place,
       b.event_date_time,
       b.event_time,
       b.hours,
       b.minute
from mag_event_request b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/Magazine/Event/MagEventRepository.cs
create view mag_event_view as
select b.id,
       b.event_category_id,
       b.date_time,
       b.duration,
       b.place,
       b.latitude,
       b.longitude,
       b.price,
       b.max_registrations,
       b.description,
       b.status,
       b.active,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       b.is_deleted,
       b.is_auto_publish,
       b.auto_publish_date,
       b.is_auto_archive,
       b.auto_archive_date,
       b.rendering_layout_template_id,
       b.title,
       b.role_id,
       b.attachmentid,
       (select c.description from mag_event_category c where c.id = b.event_category_id) as category_description,
       b.event_date_from,
       b.event_date_to,
       b.event_req_id,
       null::text as statusdesc,
       null::text as activedesc
from mag_event b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/Magazine/ArticleRepository.cs
create view mag_favorite_article_view as
select f.person_id,
       f.company_id,
       f.is_deleted,
       a.id,
       a.title,
       a.article_full_name,
       a.embed_url,
       a.category_id,
       a.reward_type_id,
       a.reward_for_shearing,
       (select r.title from mywallet_reward_type_header r where r.id = a.reward_type_id) as reward_title,
       ac.description as category_description,
       'data:image/png;base64,' || translate(encode(im.file_data, 'base64'), E'\n', '') as image,
       a.description,
       a.status,
       a.is_auto_publish,
       a.auto_publish_date,
       a.is_auto_archive,
       a.auto_archive_date,
       a.rendering_layout_template_id,
       a.published_date,
       a.retracted_date,
       a.active,
       a.min_heart,
       a.min_view,
       a.total_favorites,
       a.create_date,
       a.create_user,
       a.last_update,
       a.last_user,
       a.attachmentid2,
       true as is_favorite
from mag_article_person_favorite f
join mag_article a on a.id = f.article_id
left join mag_article_category ac on ac.id = a.category_id
left join lateral (select m.file_data from mag_article_attachment m where m.article_id = a.id and m.flag = 10 order by m.id limit 1) im on true
where a.is_deleted is not true;

-- dapper:SELMELIN.Data/src/Repositories/Classes/Marketplacenew/ItemCategoryRepository.cs, dapper:SELMELIN.Data/src/Repositories/Classes/MyWallet/Product/MarketplaceCategoryRepository.cs
create view mag_item_category_view as
select b.id,
       b.parent_id,
       b.description,
       b."order",
       b.active,
       b.company_id,
       (select a.file_data from marketplace_category_attachment a where a.cat_id = b.id and a.is_deleted is not true order by a.id desc limit 1) as image,
       b.is_deleted,
       b.status,
       null::text as status_label,
       (select count(*) from marketplace_category c where c.parent_id = b.id and c.is_deleted is not true)::integer as category_count,
       (select count(distinct m.item_id) from marketplace_item_multiple_category m where m.item_category_id = b.id and m.is_deleted is not true)::integer as product_count,
       b.is_auto_publish,
       b.auto_publish_date,
       b.is_auto_archive,
       b.auto_archive_date,
       b.rendering_layout_template_id
from marketplace_category b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/Magazine/MemberGroupRepository.cs
create view mag_member_group_view as
select b.id,
       b.title,
       (select string_agg(trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')), ', ' order by p.last_name, p.first_name)
          from mag_member_group_member m join person p on p.person_id = m.person_id where m.member_group_id = b.id and m.is_deleted is not true) as members,
       b.active,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       b.is_deleted
from mag_member_group b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/Magazine/MemberRepository.cs
create view mag_member_view as
select b.person_id,
       b.username,
       b.first_name,
       b.last_name,
       b.create_date as registered_date,
       (select string_agg(s.name, ', ' order by s.name) from mag_my_product_member_segment_member m join mag_my_product_member_segment s on s.id = m.member_segment_id
         where m.member_id = b.person_id and s.company_id = cp.company_id and s.is_deleted is not true) as segment,
       (select count(*) from marketplace_item_reviews r where r.create_user = b.person_id and r.company_id = cp.company_id and r.is_deleted is not true)::integer as reviews,
       (select count(*) from mag_article_comment c where c.create_user = b.person_id and c.company_id = cp.company_id and c.is_deleted is not true)::integer as comments,
       cp.company_id
from company_people cp
join person b on b.person_id = cp.person_id;

-- dapper:SELMELIN.Data/src/Repositories/Classes/Magazine/MyProductMemberSegmentRepository.cs
create view mag_my_product_member_segment_member_view as
select b.person_id as member_id,
       cp.company_id,
       b.create_date as registered_date,
       (select max(c.create_date) from mag_article_comment c where c.create_user = b.person_id) as last_comment,
       (select max(l.login_time) from app_login_log l where l.person_id = b.person_id) as last_login,
       null::timestamp as last_visit,
       (select count(*) from mag_article_comment c where c.create_user = b.person_id and c.is_deleted is not true)::integer as article_total_comment,
       b.age as user_age,
       b.country as user_country,
       b.activated as user_status
from company_people cp
join person b on b.person_id = cp.person_id;

-- dapper:SELMELIN.Data/src/Repositories/Classes/Magazine/NotificationBatchRepository.cs
create view mag_notification_batch_view as
select b.id,
       b.title,
       b.notification_category_id,
       b.content,
       b.start_on,
       b.end_on,
       b.sending_time,
       b.status,
       b.next_push_date,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       b.is_deleted,
       b.total_count,
       b.entity_type,
       b.entity_category_id,
       b.timezone_id,
       b.entity_id,
       (select c.title from mag_notification_category c where c.id = b.notification_category_id) as category_name,
       (select z.description from sys_timezones z where z.timezone_id = b.timezone_id) as timezone_name
from mag_notification_batch b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/Magazine/NotificationTargetAudienceRepository.cs
create view mag_notification_target_audience_view as
select b.company_id,
       b.notification_id,
       b.is_deleted,
       b.id,
       b.audience_type,
       b.item_id,
       case b.audience_type when 10 then (select g.title from mag_member_group g where g.id = b.item_id)
                            when 20 then (select m.name from mag_my_product_member_segment m where m.id = b.item_id)
                            when 30 then (select trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) from person p where p.person_id = b.item_id) end as label,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user
from mag_notification_target_audience b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/Magazine/Products/ProductCategoryRepository.cs
create view mag_product_category_view as
select b.id,
       b.parent_id,
       b.description,
       b."order",
       b.active,
       b.company_id,
       (select a.file_data from mag_product_category_attachment a where a.product_category_id = b.id and a.is_deleted is not true order by a.id desc limit 1) as image,
       b.is_deleted,
       b.status,
       null::text as status_label,
       (select count(*) from mag_product_category c where c.parent_id = b.id and c.is_deleted is not true)::integer as category_count,
       (select count(distinct m.product_id) from mag_product_multiple_category m where m.product_category_id = b.id and m.is_deleted is not true)::integer as product_count,
       b.is_auto_publish,
       b.auto_publish_date,
       b.is_auto_archive,
       b.auto_archive_date,
       b.rendering_layout_template_id,
       b.widget_id
from mag_product_category b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/Magazine/SearchCategoryRepository.cs
create view mag_search_category_view as
select b.id,
       b.parent_id,
       b.code,
       b.description,
       b.comment,
       b.active,
       b.company_id,
       (select a.file_data from mag_search_category_attachment a where a.search_category_id = b.id and a.is_deleted is not true order by a.id desc limit 1) as image,
       b.is_deleted,
       b."order",
       b.status,
       b.status_label,
       (select count(*) from mag_search_category c where c.parent_id = b.id and c.is_deleted is not true)::integer as category_count,
       b.is_auto_publish,
       b.auto_publish_date,
       b.is_auto_archive,
       b.auto_archive_date,
       b.rendering_layout_template_id
from mag_search_category b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/Magazine/SearchItemRepository.cs
create view mag_search_item_view as
select b.id,
       b.search_category_id,
       b.entity_type_id,
       b.entity_category_id,
       b.entity_id,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       b.is_deleted,
       case b.entity_type_id when 1 then 'Article' end as entity_type,
       case b.entity_type_id when 1 then (select c.description from mag_article_category c where c.id = b.entity_category_id) end as entity_category_name,
       case b.entity_type_id when 1 then (select a.title from mag_article a where a.id = b.entity_id) end as entity_name
from mag_search_item b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/Marketplacenew/MarketplaceOrderRepository.cs
create view market_place_order_view as
select b.id,
       b.order_code,
       b.subtotal,
       b.discount_price,
       b.shipping_price,
       b.sales_tax,
       b.final_price,
       b.promo_code,
       b.poi_id,
       (select trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) from person p where p.person_id = b.person_id) as person_name,
       (select m.name from mobile_app_poi m where m.id = b.poi_id) as poi_name,
       b.redeem_reward_id,
       b.redeem_reward_point,
       b.person_id,
       b.order_status,
       b.order_delivery_date,
       b.deliver_option_id,
       b.billing_address,
       b.deliver_address,
       b.order_queue,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       b.is_deleted,
       b.delay_time,
       b.payment_status,
       b.barcode_content,
       b.total_reward_point,
       b.barcode_image,
       (select r.title from mywallet_reward_type_header r where r.id = b.redeem_reward_id) as reward_title,
       case b.order_status when 10 then 'Pending' when 20 then 'Processing' when 30 then 'Delivered' end as order_status_label,
       case b.deliver_option_id when 10 then 'Pick From Pharmacy' when 20 then 'Home Delivery' end as delivery_option_label,
       case b.payment_status when 10 then 'Not Paid' when 20 then 'Paid Online' when 30 then 'Paid At Store' end as payment_status_label,
       b.barcode_image_view,
       b.item_id
from market_place_order b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/Marketplacenew/Giftrepo/Giftsrepository.cs, sql:SELMELIN.Data/src/SearchEngine.HomePageAndGifts.cs
create view marketplace_gift_view as
select b.id,
       b.name,
       b.points,
       b.reward_type_id,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       b.is_deleted,
       b.isactive,
       r.icon,
       null::text as image,
       coalesce(a.id, 0) as attachment_id,
       r.title as rewardtypename,
       a.file_data,
       (select count(*) from market_place_gift_order o where o.gift_id = b.id and o.is_deleted is not true)::integer as count
from market_place_gifts b
left join mywallet_reward_type_header r on r.id = b.reward_type_id
left join lateral (select id, file_data from marketplace_gift_attachment
                   where gift_id = b.id order by id desc limit 1) a on true;

-- dapper:SELMELIN.Data/src/Repositories/Classes/MyWallet/Product/MarketPlaceSubFamilyRepository.cs
create view marketplace_item_subfamily_view as
select b.id,
       b.title,
       b.description,
       b.active,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       b.is_deleted,
       b.marketplace_item_family_id,
       (select f.title from marketplace_item_family f where f.id = b.marketplace_item_family_id) as familyname,
       b.id as value
from marketplace_item_subfamily b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/MarketPlaceItem/MarketPlaceItemRepository.cs
create view marketplace_item_view as
select b.id,
       b.title,
       b.barcode,
       b.item_full_title,
       b.description,
       b.item_group_id,
       b.item_family_id,
       b.item_subfamily_id,
       b.item_category_id,
       b.item_manufacturer,
       b.active,
       b.market_place_item,
       b.store_item,
       b.mobile_item,
       b.comment1,
       b.comment2,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       b.is_deleted,
       coalesce((select max(m.id) from marketplace_item_attachment m where m.market_place_item_master_id = b.id and m.company_id = b.company_id and m.flag = 10 and m.is_deleted = false), 0) as attachment_marketplace_id1,
       coalesce((select max(m.id) from marketplace_item_attachment m where m.market_place_item_master_id = b.id and m.company_id = b.company_id and m.flag = 20 and m.is_deleted = false), 0) as attachment_marketplace_id2,
       coalesce((select max(m.id) from marketplace_item_attachment m where m.market_place_item_master_id = b.id and m.company_id = b.company_id and m.flag = 30 and m.is_deleted = false), 0) as attachment_mobile_id1,
       coalesce((select max(m.id) from marketplace_item_attachment m where m.market_place_item_master_id = b.id and m.company_id = b.company_id and m.flag = 40 and m.is_deleted = false), 0) as attachment_mobile_id2,
       coalesce((select max(m.id) from marketplace_item_attachment m where m.market_place_item_master_id = b.id and m.company_id = b.company_id and m.flag = 50 and m.is_deleted = false), 0) as attachment_store_id1,
       coalesce((select max(m.id) from marketplace_item_attachment m where m.market_place_item_master_id = b.id and m.company_id = b.company_id and m.flag = 60 and m.is_deleted = false), 0) as attachment_store_id2,
       (select x.title from marketplace_item_group x where x.id = b.item_group_id) as item_group_name,
       (select x.title from marketplace_item_category x where x.id = b.item_category_id) as item_category_name,
       (select x.title from marketplace_item_family x where x.id = b.item_family_id) as item_family_name,
       (select x.title from marketplace_item_subfamily x where x.id = b.item_subfamily_id) as item_subfamily_name,
       (select x.description from marketplace_vat x where x.id = b.vat_code) as vat_name,
       b.marketplace_price_value,
       b.store_price_value,
       b.item_code,
       b.alt_item_code,
       b.salaable,
       b.tab_1_name,
       b.tab_2_name,
       b.tab_1_details,
       b.tab_2_details,
       b.relateditems,
       b.minimum_stock,
       b.vat_code,
       b.out_of_stock,
       b.visible,
       b.file_data,
       b.image,
       b.category_name,
       coalesce(pl.initial_price, 0) as initial_price,
       coalesce(pl.reward_value, 0)::numeric as reward_value,
       coalesce(pl.price_list_value, 0) as price_list_value,
       b.serialno,
       coalesce(b.count, 0) as count,
       b.id as item_id,
       coalesce(b.quantity, 0) as quantity
from marketplace_item_master b
left join lateral (select d.initial_price, d.reward_value, d.price_list_value from mywallet_pricelists_detail d where d.item_id = b.id and now() between d.date_from and d.date_to
                      and d.company_id = b.company_id and d.is_deleted = false and d.isactive = true order by d.id desc limit 1) pl on true;

-- sql:SELMELIN.Data/src/SearchEngine.MarketPlaceItems.cs (the items grid filtered by category): an item once for each category
-- it is in (marketplace_item_multiple_category), under that category.
create view marketplace_item_multiple_category_view as
select v.id, v.title, v.barcode, v.item_full_title, v.description, v.item_group_id, v.item_family_id, v.item_subfamily_id,
       c.item_category_id, v.item_manufacturer, v.active, v.market_place_item, v.store_item, v.mobile_item, v.comment1,
       v.comment2, v.create_date, v.create_user, v.last_update, v.last_user, v.company_id, v.is_deleted,
       v.attachment_marketplace_id1, v.attachment_marketplace_id2, v.attachment_mobile_id1, v.attachment_mobile_id2,
       v.attachment_store_id1, v.attachment_store_id2, v.item_group_name,
       (select x.description from marketplace_category x where x.id = c.item_category_id) as item_category_name,
       v.item_family_name, v.item_subfamily_name, v.vat_name, v.marketplace_price_value, v.store_price_value, v.item_code,
       v.alt_item_code, v.salaable, v.tab_1_name, v.tab_2_name, v.tab_1_details, v.tab_2_details, v.relateditems,
       v.minimum_stock, v.vat_code, v.out_of_stock, v.visible, v.file_data, v.image, v.category_name, v.initial_price,
       v.reward_value, v.price_list_value, v.serialno, v.count, v.item_id, v.quantity
from marketplace_item_view v
join marketplace_item_multiple_category c on c.item_id = v.id and c.company_id = v.company_id and coalesce(c.is_deleted, false) = false;

-- dapper:SELMELIN.Data/src/Repositories/Classes/MarketPlaceItem/MarketPlaceItemRepository.cs
create view marketplace_new_item_view as
select b.id,
       b.company_id,
       b.title,
       b.barcode,
       b.item_full_title,
       b.description,
       b.item_group_id,
       b.item_family_id,
       b.item_subfamily_id,
       b.item_category_id,
       b.item_manufacturer,
       b.active,
       b.market_place_item,
       b.store_item,
       b.mobile_item,
       b.comment1,
       b.comment2,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.is_deleted,
       b.attachment_marketplace_id1,
       b.attachment_marketplace_id2,
       b.attachment_mobile_id1,
       b.attachment_mobile_id2,
       b.attachment_store_id1,
       b.attachment_store_id2,
       (select x.title from marketplace_item_group x where x.id = b.item_group_id) as item_group_name,
       (select x.title from marketplace_item_category x where x.id = b.item_category_id) as item_category_name,
       (select x.title from marketplace_item_family x where x.id = b.item_family_id) as item_family_name,
       (select x.title from marketplace_item_subfamily x where x.id = b.item_subfamily_id) as item_subfamily_name,
       (select x.description from marketplace_vat x where x.id = b.vat_code) as vat_name,
       b.marketplace_price_value,
       b.store_price_value,
       b.item_code,
       b.alt_item_code,
       b.salaable,
       b.tab_1_name,
       b.tab_2_name,
       b.tab_1_details,
       b.tab_2_details,
       b.relateditems,
       b.minimum_stock,
       b.vat_code,
       b.out_of_stock,
       b.visible,
       b.file_data,
       b.image,
       b.category_name,
       (select d.initial_price from mywallet_pricelists_detail d where d.item_id = b.id and now() between d.date_from and d.date_to
          and d.company_id = b.company_id and d.is_deleted = false and d.isactive = true order by d.id desc limit 1) as initial_price,
       (select d.reward_value from mywallet_pricelists_detail d where d.item_id = b.id and now() between d.date_from and d.date_to
          and d.company_id = b.company_id and d.is_deleted = false and d.isactive = true order by d.id desc limit 1) as reward_value,
       b.serialno,
       b.count,
       null::integer as item_id,
       b.quantity,
       (select d.price_list_value from mywallet_pricelists_detail d where d.item_id = b.id and now() between d.date_from and d.date_to
          and d.company_id = b.company_id and d.is_deleted = false and d.isactive = true order by d.id desc limit 1) as price_list_value
from marketplace_item_master b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/MobileApp/HomePage/HomePageRepository.cs, sql:SELMELIN.Data/src/SearchEngine.HomePageAndGifts.cs
create view mobile_app_home_page_view as
select b.id,
       b.title,
       b.sub_title,
       b.title_height,
       b.image_height,
       b.redirect_to_module,
       b.entity_category_id,
       b.entity_id,
       b.serial_no,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       b.is_deleted,
       null::text as image,
       a.file_data
from mobile_app_home_page_master b
left join lateral (select file_data from mobile_app_home_page_attachement
                   where mobile_app_home_page_master_id = b.id order by id desc limit 1) a on true;

-- sql:SELMELIN.Data/src/QuestionnaireManager.MobileQuestionnaires.cs
create view mobile_user_targeted_questionnaires as
select distinct su.user_id as person_id,
       q.questionnaire_id
from questionnaire q
join company_store_users su on su.company_id = q.company_id
where (coalesce(q.target, '') <> '' or coalesce(q.target_stores, '') <> '')
  and (coalesce(q.target, '') = ''
       or 'u_' || su.user_id = any (string_to_array(q.target, ','))
       or 'r_' || su.role_id = any (string_to_array(q.target, ','))
       or exists (select 1 from person_company_attribute x where x.person_id = su.user_id and 't_' || x.attribute_id = any (string_to_array(q.target, ','))))
  and (coalesce(q.target_stores, '') = ''
       or 's_' || su.store_id = any (string_to_array(q.target_stores, ','))
       or exists (select 1 from company_store_group_stores g where g.store_id = su.store_id and 'd_' || g.store_group_id = any (string_to_array(q.target_stores, ','))));

-- dapper:SELMELIN.Data/src/Repositories/Classes/MobileApp/BackgroundNotificationTargetAudienceRepository.cs
create view mobileapp_background_notification_target_audience_view as
select b.company_id,
       b.background_notification_id,
       b.is_deleted,
       b.id,
       b.audience_type,
       b.item_id,
       case b.audience_type when 10 then (select g.title from mag_member_group g where g.id = b.item_id)
                            when 20 then (select m.name from mag_my_product_member_segment m where m.id = b.item_id)
                            when 30 then (select trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) from person p where p.person_id = b.item_id) end as label,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user
from mobileapp_background_notification_target_audience b;

-- dapper:SELMELIN.Data/src/Repositories/CompanyReminderRepository.cs
create view mytasks_reminders_view as
select b.company_id,
       b.is_deleted,
       b.reminder_id,
       b.code,
       b.title,
       b.days,
       b.hours,
       b.create_date,
       b.last_date,
       b.create_user,
       b.last_user,
       b.module,
       b.entity,
       b.reminder_event,
       b.type
from company_reminder b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/MyWallet/Mywalletentries/AccountRepository.cs
create view mywallet_account_view as
select b.id,
       b.user_id,
       b.reward_type,
       b.mywallet_entries_id,
       b.total_reward_balance,
       b.last_update,
       b.last_user,
       b.company_id,
       b.is_deleted,
       (select r.title from mywallet_reward_type_header r where r.id = b.reward_type) as title,
       (select p.username from person p where p.person_id = b.user_id) as username
from mywallet_account b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/MyWallet/Mywalletentries/AccountRepository.cs, dapper:SELMELIN.Data/src/Repositories/Classes/MyWallet/RewardTransaction/WalletBalanceCurrentRepository.cs, dapper:SELMELIN.Data/src/Repositories/Classes/MyWallet/RewardTransaction/WalletBalanceRepo
create view mywallet_balance_view as
select b.balance_value,
       b.id,
       (select r.title from mywallet_reward_type_header r where r.id = b.reward_type_id) as rewardtypename,
       b.poi_id,
       b.wallet_id,
       b.company_id,
       b.mywallet_reward_trans_detail_id,
       b.mywallet_balance_current_id,
       b.entity_id,
       b.reward_type_id,
       b.gained_value,
       b.redeemed_value,
       b.balance_pending_value,
       b.gained_pending_value,
       b.redeemed_peding_value,
       b.create_user,
       b.create_date,
       b.last_user,
       b.last_update,
       b.is_deleted,
       b.mywallet_reward_trans_header_id,
       b.year,
       b.month,
       (select p.username from person p where p.person_id = b.wallet_id) as username,
       (select m.name from mobile_app_poi m where m.id = b.poi_id) as poi_name
from mywallet_balance b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/MyWallet/MyWalletEntriesRepository.cs
create view mywallet_entries_view as
select b.id,
       b.action_id as action_id_id,
       b.rewardtype_group_id,
       b.rewardtype_id,
       b.amount,
       b.reward_valid_from,
       b.reward_valid_to,
       b.status_id,
       b.source_id,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       b.is_deleted,
       (select r.title from mywallet_reward_type_header r where r.id = b.rewardtype_id) as rewardtype_name,
       t.target_name,
       t.type,
       t.id as mywallet_entries_targets_id,
       t.order_no,
       (select count(*) from mywallet_entries_targets x where x.mywallet_entries_id = b.id and x.is_deleted is not true)::integer as count
from mywallet_entries b
left join lateral (select x.id, x.target_name, x.type, x.order_no from mywallet_entries_targets x
                   where x.mywallet_entries_id = b.id and x.is_deleted is not true order by x.order_no, x.id limit 1) t on true;

-- dapper:SELMELIN.Data/src/Repositories/Classes/MyWallet/PriceList/PriceListHeaderRepository.cs
create view mywallet_pricelists_header_view as
select b.id,
       b.pricelist_description,
       (select i.title from marketplace_item_master i where i.id = b.item_id) as itemname,
       b.title,
       b.comment,
       b.marketplace,
       b.store,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       b.is_deleted,
       b.isactive,
       b.item_id,
       b.default_price
from mywallet_pricelists_header b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/MyWallet/Product/MyWalletProductCategoryRepository.cs, dapper:SELMELIN.Data/src/Repositories/Classes/MyWallet/Product/ProductVersion/MyWalletProductCategoryRepository.cs
create view mywallet_product_category_view as
select b.id,
       b.parent_id,
       b.description,
       b."order",
       b.active,
       b.company_id,
       (select a.file_data from mywallet_product_category_attachment a where a.product_category_id = b.id and a.is_deleted is not true order by a.id desc limit 1) as image,
       b.is_deleted,
       b.status,
       b.status_label,
       (select count(*) from mywallet_product_category c where c.parent_id = b.id and c.is_deleted is not true)::integer as category_count,
       (select count(distinct m.product_id) from mywallet_product_multiple_category m where m.product_category_id = b.id and m.is_deleted is not true)::integer as product_count,
       b.is_auto_publish,
       b.auto_publish_date,
       b.is_auto_archive,
       b.auto_archive_date,
       b.rendering_layout_template_id,
       b.widget_id
from mywallet_product_category b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/MyWallet/RewardTransaction/RewardTransactionHeaderRepository.cs
create view mywallet_reward_transaction_view as
select b.id,
       b.poi_id,
       b.title,
       b.comment,
       b.module_id,
       b.transaction_date,
       b.transaction_type,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       b.is_deleted,
       (select t.title from transaction_type t where t.id = b.transaction_type) as transaction_name,
       (select m.name from mobile_app_poi m where m.id = b.poi_id) as poi_name
from mywallet_reward_trans_header b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/MyWallet/RewardTypeRepository.cs
create view mywallet_reward_type_view as
select b.id,
       b.title,
       b.description,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       b.is_deleted,
       b.reward_type_group_id,
       b.rewardgroupname,
       b.value,
       b.redumion_price,
       b.comment,
       d.from_date,
       d.to_date,
       b.visible_in_rules,
       d.weight_vs_money,
       d.mandatory_equiv,
       (select max(a.id) from mywallet_reward_type_attachment a where a.mywallet_reward_type_header_id = b.id and a.is_deleted is not true) as attachmentid,
       d.id as detail_id,
       b.icon,
       null::text as image
from mywallet_reward_type_header b
left join lateral (select x.id, x.from_date, x.to_date, x.weight_vs_money, x.mandatory_equiv from mywallet_reward_type_detail x
                   where x.mywallet_reward_type_header_id = b.id and x.is_deleted is not true order by x.id desc limit 1) d on true;

-- dapper:SELMELIN.Data/src/Repositories/Classes/MyWallet/SmartControlruleViewRepository.cs
create view mywallet_smart_control_rule_view as
select b.id,
       b.title,
       b.description,
       b.is_active,
       b.order_no,
       b.event_trigger_id,
       b.rule_valid_from,
       b.rule_valid_to,
       b.action,
       b.rewardtype_group_id,
       b.rewardtype_id,
       b.amount,
       b.reward_valid_from,
       b.reward_valid_to,
       b.target,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       null::integer as starting_action,
       b.is_deleted,
       (select e.event_title from mywallet_event_triggers e where e.id = b.event_trigger_id) as event_title,
       b.module
from mywallet_smart_control_rule b;

-- map:SELMELIN.POCOs/src/Profile/PersonBridgeExclusion.cs
create view person_bridge_exclusion_view as
select b.person_bridge_exclusion_id,
       b.object_id,
       r.code as role_code,
       p.username,
       case when p.person_id is null then r.description else trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) end as name,
       b.company_id,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.exclucion_type,
       b.employee_code
from person_bridge_exclusion b
left join person p on b.exclucion_type = 1 and p.person_id = b.object_id
left join company_role r on b.exclucion_type = 2 and r.role_id = b.object_id;

-- sql:SELMELIN.Data/src/CompanyManager.OtherVersion.cs
create view person_company_attribute_records as
select b.person_id,
       b.company_id,
       b.person_company_attribute_id,
       b.attribute_id,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user
from person_company_attribute b;

-- sql:SELMELIN.Data/src/CompanyManager.OtherVersion.cs
create view person_company_store_attribute_records as
select s.company_id,
       b.store_id,
       b.description,
       b.store_code,
       b.address,
       b.image,
       b.latitude,
       b.longitude,
       b.image_thumbnail,
       b.email,
       b.opening_day
from company_store_profile b
join company_stores s on s.store_id = b.store_id;

-- map:SELMELIN.POCOs/src/Shift/PersonShiftView.cs
create view person_shift_view as
select b.shift_person_id,
       b.person_id,
       b.shift_id,
       p.username,
       p.first_name,
       p.last_name,
       p.email,
       p.phone,
       b.company_id,
       b.is_deleted
from person_shift b
left join person p on p.person_id = b.person_id;

-- map:SELMELIN.POCOs/src/PoiGroupPoiViewMap.cs
create view poi_group_poi_view as
select b.company_group_poi_detail_id,
       b.poi_id,
       b.company_group_poi_id,
       (select c.address from company_poi c where c.id = b.poi_id) as address,
       (select c.description from company_poi c where c.id = b.poi_id) as description,
       (select c.phone from company_poi c where c.id = b.poi_id) as phone,
       b.company_id,
       b.is_deleted
from company_group_poi_detail b;

-- map:SELMELIN.POCOs/src/PoiGroupUserViewMap.cs
create view poi_group_user_view as
select u.company_group_poi_user,
       u.user_id,
       u.company_group_poi,
       b.username,
       b.first_name,
       b.last_name,
       b.email,
       b.phone,
       u.company_id,
       u.is_deleted
from company_group_poi_user u
join person b on b.person_id = u.user_id;

-- sql:SELMELIN.Data/src/QuestionnaireManager.EvaluationReportsAndTeams.cs
-- One row per evaluatee logged for an answer of a task, with the answer's dates and points.
create view questionnaire_answer_team_pvr_evals as
select l.task_id,
       l.store_id,
       l.evaluator_id,
       l.quest_answer_id,
       l.evaluated_person_id,
       l.evaluated_person_role_id,
       qa.create_date,
       qa.date_finished,
       qa.points
from questionnaire_answer_team_pvr_log l
join questionnaire_answer qa on qa.questionnaire_answer_id = l.quest_answer_id;

-- map:SELMELIN.POCOs/src/QuestionnaireAnswersToExcell.cs
-- One row per answer detail of a question of an answer sheet, with its questionnaire, section,
-- question, choice, store, person, role and POI.
create view questionnaire_answers_info as
select qqa.questionnaire_question_answer_id,
       q.title as questionnaire_title,
       qa.comments as general_comments,
       s.store_code,
       s.description as store_description,
       p.username,
       trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) as full_name,
       p.employee_code,
       sec.title as section_title,
       t.type_code as question_type,
       qq.description as question_title,
       qq.hint as question_hint,
       c.description as choice_description,
       v.answer_text,
       v.answer_integer,
       case when qq.question_type = 90 and v.value_type = 1 then v.answer_integer end as answer_integer_from,
       case when qq.question_type = 90 and v.value_type = 2 then v.answer_integer end as answer_integer_to,
       v.answer_selected,
       v.answer_boolean,
       v.answer_date,
       case when qq.question_type = 80 and v.value_type = 1 then v.answer_date end as answer_date_from,
       case when qq.question_type = 80 and v.value_type = 2 then v.answer_date end as answer_date_to,
       qqa.comments,
       coalesce(qq.mandatory, false) as mandatory_question,
       qqa.confirm_submission as question_answer_datetime,
       qa.start_date,
       qa.end_date::text as end_date,
       qa.related_entity_code,
       q.relation_title as related_entity_title,
       null::text as related_entity_description,
       qa.company_id,
       qa.questionnaire_answer_id,
       qa.questionnaire_id,
       qa.finished,
       qa.questionnaire_iteration,
       qa.completion_time,
       qa.is_deleted,
       trim(coalesce(p.last_name, '') || ' ' || coalesce(p.first_name, '')) as person_descr,
       s.description as store_descr,
       (select count(*)::integer from questionnaire_question_answer_attachment a where a.questionnaire_question_answer_id = qqa.questionnaire_question_answer_id) as has_attachments,
       qa.poi_id,
       poi.description as poi_description,
       qa.date_finished,
       qa.questionnaire_open_date,
       qa.final_submit_date,
       case when qqa.confirmed then 'Yes' else 'No' end as confirmed_text,
       case when qqa.answered then 'Yes' else 'No' end as answered_text,
       r.description as role_description
from questionnaire_answer qa
join questionnaire_question_answer qqa on qqa.questionnaire_answer_id = qa.questionnaire_answer_id
left join questionnaire q on q.questionnaire_id = qa.questionnaire_id
left join questionnaire_question qq on qq.questionnaire_question_id = qqa.questionnaire_question_id
left join questionnaire_section sec on sec.questionnaire_section_id = qq.questionnaire_section_id
left join sys_questionnaire_question_type t on t.type_id = qq.question_type
left join questionnaire_question_answer_value v on v.questionnaire_question_answer_id = qqa.questionnaire_question_answer_id
left join questionnaire_question_choice c on c.questionnaire_question_choice_id = v.base_value_id and c.questionnaire_question_id = qqa.questionnaire_question_id
left join company_stores s on s.store_id = qa.store_id
left join person p on p.person_id = qa.person_id
left join company_store_users su on su.store_id = qa.store_id and su.company_id = qa.company_id and su.user_id = qa.person_id
left join company_role r on r.role_id = su.role_id and r.company_id = qa.company_id
left join company_poi poi on poi.id = qa.poi_id;

-- sql:SELMELIN.Data/src/QuestionnaireManager.Pools.cs
create view questionnaire_pool_view as
select b.questionnaire_pool_id,
       b.title,
       b.description,
       b.comments,
       (select count(*) from questionnaire_pool_question q where q.questionnaire_pool_id = b.questionnaire_pool_id)::integer as total_questions,
       b.points,
       b.create_user,
       b.create_date,
       b.last_user,
       b.last_update,
       b.company_id,
       null::boolean as isvalid
from questionnaire_pool b;

-- map:SELMELIN.POCOs/src/QuestionnaireSectionDTO.cs
create view questionnaire_section_view as
select b.create_user,
       b.create_date,
       b.create_time,
       b.last_user,
       b.last_update,
       b.last_time,
       b.company_id,
       b.questionnaire_section_id,
       b.questionnaire_id,
       b.title,
       b.description,
       b.comments,
       b.order_no,
       b.number_of_questions,
       b.colour,
       b.parent_section_id,
       b.depth,
       b.linear_render_order_no,
       b.random_questions_pool_id,
       b.fixed_questions,
       (select count(*) from questionnaire_pool_question q where q.questionnaire_pool_id = b.random_questions_pool_id)::integer as pool_total_questions,
       b.points,
       b.render_type
from questionnaire_section b;

-- dapper:SELMELIN.Data/src/Repositories/ScorecardManagementRepository.cs
create view scnf_scorecard_kpi_scale_item_view as
select b.company_id,
       b.scorecard_kpi_id,
       b.is_deleted,
       b.from_value,
       b.id,
       b.title,
       b.description,
       b.points,
       b.to_value,
       b.scale_type_id,
       b.point_incremental_ratio,
       b.upper_point_limit,
       b.color,
       b.comment,
       b.create_user,
       b.last_user,
       b.create_date,
       b.last_update
from scn_scorecard_kpi_scale_item b;

-- map:SELMELIN.POCOs/src/KpiConstraint.cs
create view score_scale_constraints_view as
select b.maxpoints,
       b.minpoints,
       s.description as line_description,
       s.achievement_pct,
       b.kpi_id,
       s.scale_id as line_id,
       b.scorecard_id,
       b.category_id,
       b.company_id
from score_scorecard_kpi_constraint b
left join score_scorecard_kpi_scales s on s.kpi_id = b.kpi_id;

-- map:SELMELIN.POCOs/src/ScorecardFiscalPeriod.cs
create view score_timedata_view as
select case when b.datefrom <= now() and b.dateto >= now() then 1 else 0 end as is_default,
       b.period_code as my_fiscal_period_name
from company_fiscal_periods b;

-- map:SELMELIN.POCOs/src/SearchTargetHintRule.cs
create view search_company_store_target_hint_rules as
select b.rule_id,
       b.date_from,
       b.date_to,
       b.employee_category,
       b.groups,
       b.stores,
       b.hint,
       b.priority,
       case b.priority when 1000 then 'Normal' when 2000 then 'High' when 3000 then 'Highest' end as priority_description,
       b.company_id,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user
from company_store_target_hint_rule b;

-- map:SELMELIN.POCOs/src/Company/CompanyStore.cs
create view search_company_stores as
select b.store_id,
       b.company_id,
       b.store_code,
       b.erp_store_code,
       b.description,
       b.create_user,
       b.create_date,
       b.create_time,
       b.last_user,
       b.last_update,
       b.last_time,
       b.location_id,
       b.location_descr,
       b.district_id,
       b.active,
       b.poi_id,
       (select min(a.store_area_id) from company_store_area_stores a where a.store_id = b.store_id) as area_id
from company_stores b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/SearchTicketRepository.cs
create view search_company_ticket as
select b.ticket_id,
       lpad(b.ticket_id::text, 8, '0') as code,
       b.subject,
       b.description,
       b.category,
       b.status,
       b.priority,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       b.cancelled_by,
       b.store_id,
       b.response_date,
       b.completion_date,
       pr.text_parametre_1,
       pr.text_parametre_2,
       pr.text_parametre_3,
       pr.text_parametre_4,
       pr.text_parametre_5,
       pr.text_parametre_6,
       pr.text_parametre_7,
       pr.text_parametre_8,
       pr.text_parametre_9,
       pr.text_parametre_10,
       pr.decimal_parametre_1,
       pr.decimal_parametre_2,
       pr.decimal_parametre_3,
       pr.decimal_parametre_4,
       pr.decimal_parametre_5,
       pr.decimal_parametre_6,
       pr.decimal_parametre_7,
       pr.decimal_parametre_8,
       pr.decimal_parametre_9,
       pr.decimal_parametre_10,
       pr.int_parametre_1,
       pr.int_parametre_2,
       pr.int_parametre_3,
       pr.int_parametre_4,
       pr.int_parametre_5,
       pr.int_parametre_6,
       pr.int_parametre_7,
       pr.int_parametre_8,
       pr.int_parametre_9,
       pr.int_parametre_10,
       pr.master_list_parametre_1,
       pr.master_list_parametre_2,
       pr.master_list_parametre_3,
       pr.master_list_parametre_4,
       pr.master_list_parametre_5,
       pr.master_list_parametre_6,
       pr.master_list_parametre_7,
       pr.master_list_parametre_8,
       pr.master_list_parametre_9,
       pr.master_list_parametre_10,
       pr.datetime_parametre_1,
       pr.datetime_parametre_2,
       pr.datetime_parametre_3,
       pr.datetime_parametre_4,
       pr.datetime_parametre_5,
       pr.datetime_parametre_6,
       pr.datetime_parametre_7,
       pr.datetime_parametre_8,
       pr.datetime_parametre_9,
       pr.datetime_parametre_10,
       cs.status_code,
       cs.description as status_description,
       cs.sys_ticket_status_id as sys_status,
       a.person_id as assignee_person_id,
       (select count(*) from company_ticket_attachment x where x.ticket_id = b.ticket_id and x.is_deleted is not true)::integer as attachment_count,
       f.is_private as attachmentvisibility,
       f.file_name,
       f.file_extension,
       (select string_agg(x.store_area_id::text, ',') from company_store_area_stores x where x.store_id = b.store_id) as area_ids,
       b.is_deleted
from company_ticket b
left join company_ticket_params pr on pr.ticket_id = b.ticket_id
left join company_ticket_status cs on cs.custom_status_id = b.status
left join lateral (select x.person_id from company_ticket_assignee x where x.ticket_id = b.ticket_id order by x.record_id limit 1) a on true
left join lateral (select x.is_private, x.file_name, x.file_extension from company_ticket_attachment x
                   where x.ticket_id = b.ticket_id and x.is_deleted is not true order by x.record_id limit 1) f on true;

-- dapper:SELMELIN.Data/src/Repositories/Classes/SearchQuestionnaireAnswerRepository.cs, map:SELMELIN.POCOs/src/QuestionnaireAnswerSearch.cs
-- One row per answer detail of an answer sheet (answer, and mandatory of its question), so that a
-- search can filter on them; the readers keep one row per sheet.
create view search_questionnaire_answers as
select qa.questionnaire_answer_id,
       qa.questionnaire_id,
       qa.company_id,
       qa.store_id,
       qa.person_id,
       qa.rating,
       qa.comments,
       qa.start_date,
       qa.end_date,
       qa.completion_time,
       qa.paused,
       qa.stopped,
       qa.total_questions,
       qa.create_user,
       qa.create_date,
       qa.create_time,
       qa.last_user,
       qa.last_update,
       qa.last_time,
       qa.finished,
       qa.date_finished,
       s.description as store_descr,
       trim(coalesce(p.last_name, '') || ' ' || coalesce(p.first_name, '')) as person_descr,
       p.first_name as user_first_name,
       p.last_name as user_last_name,
       p.employee_code as user_employee_code,
       qa.points,
       qa.questionnaire_iteration,
       qa.created_by_recurrence,
       qa.allow_revision,
       qa.revision_for,
       qa.revision_number,
       qa.revised_by,
       qa.questionnaire_iteration as iteration,
       (select sum(x.points) from questionnaire_question_answer x where x.questionnaire_answer_id = qa.questionnaire_answer_id) as totalpoints,
       qq.mandatory,
       qa.related_entity_code,
       q.relation_title as related_entity_title,
       null::text as related_entity_description,
       qa.is_deleted,
       qa.task_id,
       qa.poi_id,
       poi.description as poi_description,
       s.store_code,
       qa.confirmed_questions,
       (round((qa.points / nullif(q.points, 0)) * 100, 2)::float)::text as tot_points,
       coalesce(nullif(v.answer_text, ''), case when v.answer_selected then c.description end, v.answer_integer::text, v.answer_decimal::text,
                v.answer_boolean::text, v.answer_date::text, v.free_text_answer) as answer
from questionnaire_answer qa
left join questionnaire q on q.questionnaire_id = qa.questionnaire_id
left join questionnaire_question_answer qqa on qqa.questionnaire_answer_id = qa.questionnaire_answer_id
left join questionnaire_question qq on qq.questionnaire_question_id = qqa.questionnaire_question_id
left join questionnaire_question_answer_value v on v.questionnaire_question_answer_id = qqa.questionnaire_question_answer_id
left join questionnaire_question_choice c on c.questionnaire_question_choice_id = v.base_value_id and c.questionnaire_question_id = qqa.questionnaire_question_id
left join company_stores s on s.store_id = qa.store_id
left join person p on p.person_id = qa.person_id
left join company_poi poi on poi.id = qa.poi_id;

-- map:SELMELIN.POCOs/src/SPIFundSearchMap.cs
create view search_spifs as
select b.spif_id,
       b.code,
       b.title,
       b.description,
       b.start_date,
       b.end_date,
       b.finalize_date,
       b.status,
       b.company_id,
       b.recalculate,
       b.is_deleted,
       b.country
from spif_header b;

-- dapper:SELMELIN.Data/src/Repositories/SearchTaskActionHeaderRepository.cs, validate
create view search_task_action_header as
select b.task_action_id,
       b.title,
       b.priority,
       b.status,
       b.company_id,
       'A' || lpad(b.task_action_id::text, 7, '0') as code,
       b.start_date,
       b.due_date,
       (select trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) from person p where p.person_id = b.create_user) as user_fullname,
       (select max(r.request_approval_date) from task_action_request_approval r where r.task_action_id = b.task_action_id) as request_approval_date,
       coalesce(round(100.0 * t.total_completed_tasks / nullif(t.total_tasks, 0)), 0)::integer as completion_percentage,
       (select trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) from person p where p.person_id = b.cancelled_by) as cancelled_by,
       t.not_doable_tasks,
       t.overdue_tasks,
       b.planned_publish_date,
       b.base_schedule_action_id,
       t.total_tasks,
       t.total_completed_tasks,
       b.is_deleted,
       b.department,
       b.category,
       b.platformname
from task_action_header b
cross join lateral (select count(*)::integer as total_tasks,
                           (count(*) filter (where x.status = 70))::integer as total_completed_tasks,
                           (count(*) filter (where exists (select 1 from company_task_not_doable_reason nd where nd.task_id = x.task_id)))::integer as not_doable_tasks,
                           (count(*) filter (where x.deadline < now() and coalesce(x.status, 0) <> 70))::integer as overdue_tasks
                    from company_task x where x.task_action_header_id = b.task_action_id) t;

-- dapper:SELMELIN.Data/src/Repositories/Classes/SearchUserStoresRepository.cs
create view search_user_stores as
select b.store_id,
       s.description as store_description,
       a.store_area_id as area_id,
       a.description as area_description,
       b.role_id,
       r.description as role_description,
       b.company_id,
       b.user_id
from company_store_users b
join company_stores s on s.store_id = b.store_id
left join company_role r on r.role_id = b.role_id
left join company_store_area a on a.store_area_id = (select min(a.store_area_id) from company_store_area_stores a where a.store_id = b.store_id);

-- sql:SELMELIN.Data/src/Services/SPIFService.cs
create view spf_spif_rewards_view as
select b.company_id,
       d.person_id as entity_id,
       b.id as spif_id,
       b.title,
       b.description,
       b.code,
       b.status,
       b.start_date,
       b.end_date,
       b.finalize_date,
       b.frontend_visible_end_date,
       d.reward_value as value,
       d.reward_type as reward_type_id
from spif_salesman_details d
join spf_spif_header b on b.id = d.spif_header_id;

-- dapper:SELMELIN.Data/src/Repositories/Classes/Magazine/Event/EventCalendarRepository.cs, dapper:SELMELIN.Data/src/Repositories/TaskActionDetailsRepository.cs, dapper:SELMELIN.Data/src/Repositories/TaskActionFlightplanRepository.cs
create view store_flightplan_view as
select h.task_action_id,
       'A' || lpad(h.task_action_id::text, 7, '0') as action_code,
       h.status,
       h.description,
       h.title as action_title,
       h.start_date,
       h.due_date,
       h.department as department_id,
       d.description as department_description,
       h.category as category_id,
       c.description as category_description,
       t.store_id,
       s.description as store_description,
       t.task_id,
       t.title as task_action_title,
       t.description as task_action_description,
       t.department as task_action_department,
       t.parent_task_id,
       lpad(t.task_id::text, 8, '0') as task_code,
       (select min(a.store_area_id) from company_store_area_stores a where a.store_id = t.store_id) as area_id,
       (select min(g.store_group_id) from company_store_group_stores g where g.store_id = t.store_id) as group_id,
       h.show_in_flight_plan,
       h.base_schedule_action_id,
       h.iteration_number,
       count(*) over w as total_store_tasks,
       count(*) filter (where t.status = 70) over w as completed_store_tasks,
       count(*) filter (where t.deadline < now() and coalesce(t.status, 0) <> 70) over w as overdue_store_tasks,
       h.company_id
from task_action_header h
join company_task t on t.task_action_header_id = h.task_action_id
left join company_stores s on s.store_id = t.store_id
left join company_department d on d.id = h.department
left join task_action_category c on c.id = h.category
window w as (partition by h.task_action_id, t.store_id);

-- map:SELMELIN.POCOs/src/QuickResponseCodeMap.cs
create view sys_store_info_view as
select b.store_info_id,
       b.unique_id,
       b.company_id,
       (select s.store_code from company_stores s where s.store_id = b.store_id) as store_code,
       b.create_date,
       (select p.username from person p where p.person_id = b.create_person_id) as create_person_username,
       b.expire_date,
       b.expire_usage_date,
       b.used_date,
       (select p.username from person p where p.person_id = b.used_person_id) as used_person_username
from sys_store_info b;

-- dapper:SELMELIN.Data/src/Repositories/TaskActionRepository.cs
create view task_action_pending_distribution as
select distinct t.task_action_header_id as task_action_id
from company_task t
where t.status = 100 and t.task_action_header_id > 0;

-- dapper:SELMELIN.Data/src/Repositories/TaskActionReAssignerRepository.cs, dapper:SELMELIN.Data/src/Repositories/TaskActionRepository.cs
create view task_action_re_assigner_view as
select b.record_id,
       b.task_action_id,
       b.role_id,
       r.description,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       b.category_id,
       coalesce(c.description, '') as category_description,
       r.code as role_code
from task_action_re_assigner b
left join company_role r on r.role_id = b.role_id
left join task_action_category c on c.id = b.category_id;

-- dapper:SELMELIN.Data/src/Repositories/TaskActionRepository.cs, dapper:SELMELIN.Data/src/Repositories/TaskActionReviewerRepository.cs
create view task_action_reviewer_view as
select b.role_id,
       (select r.description from company_role r where r.role_id = b.role_id) as description,
       b.task_action_id,
       b.record_id,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id
from task_action_reviewer b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/Magazine/Event/EventCalendarRepository.cs, dapper:SELMELIN.Data/src/Repositories/TaskActionFlightplanRepository.cs, dapper:SELMELIN.Data/src/Repositories/TaskActionRepository.cs
create view task_action_store_data_view as
select h.category as category_action,
       h.task_action_id,
       h.start_date,
       'A' || lpad(h.task_action_id::text, 7, '0') as code,
       h.title,
       h.description,
       h.department as department_action,
       h.due_date,
       h.status,
       h.priority,
       h.show_in_flight_plan,
       h.base_schedule_action_id,
       h.recurrence_schedule,
       h.last_recurrence_date,
       h.date_iteration_type,
       (select c.cron_trigger from company_cron_schedule c where c.schedule_id = h.recurrence_schedule) as cron_trigger,
       (select c.yearly_count from company_cron_schedule c where c.schedule_id = h.recurrence_schedule) as yearly_count,
       d.description as "Department",
       c.description as "Category",
       t.store_id as "StoreID",
       h.company_id,
       s.description as "Store",
       count(*)::integer as "StoreStatisticsTotalTasks",
       coalesce(sum(t.estimated_time), 0)::integer as "StoreStatisticsEstimatedWorkhoursTotal",
       count(*) filter (where t.status = 70)::numeric as "StoreStatisticsCompletedTasks",
       count(*) filter (where exists (select 1 from company_task_not_doable_reason nd where nd.task_id = t.task_id))::numeric as "StoreStatisticsNotDoableTasks",
       count(*) filter (where t.deadline < now() and coalesce(t.status, 0) <> 70)::numeric as "StoreStatisticsLateTasks",
       round(100.0 * count(*) filter (where t.status = 70) / count(*)) as "StoreStatisticsPctCompleted",
       max(t.last_update)::text as store_last_update,
       min(t.start_date)::text as store_start_date
from task_action_header h
join company_task t on t.task_action_header_id = h.task_action_id
left join company_stores s on s.store_id = t.store_id
left join company_department d on d.id = h.department
left join task_action_category c on c.id = h.category
group by h.task_action_id, c.description, d.description, t.store_id, s.description;

-- The per-month filter reads header.task_action_title and header.task_action_description, while LoadActionsForExcel
-- groups by the view's own columns: they are given in attribute notation, the titles and descriptions of the
-- action's tasks at the store, so the filter keeps a row where one of its tasks matches.
create function task_action_title(task_action_store_data_view) returns text language sql stable as
$$ select string_agg(t.title, E'\n') from company_task t where t.task_action_header_id = $1.task_action_id and t.store_id = $1."StoreID" $$;
create function task_action_description(task_action_store_data_view) returns text language sql stable as
$$ select string_agg(t.description, E'\n') from company_task t where t.task_action_header_id = $1.task_action_id and t.store_id = $1."StoreID" $$;
-- The action list export's filter (ConstructWhereForExcelFilters) reads header.category and header.department: the
-- action's category and department, given the same way.
create function category(task_action_store_data_view) returns integer language sql stable as $$ select $1.category_action $$;
create function department(task_action_store_data_view) returns integer language sql stable as $$ select $1.department_action $$;

-- dapper:SELMELIN.Data/src/Repositories/TaskActionSupportMaterialRepository.cs, dapper:SELMELIN.Data/src/Repositories/TaskRepository.AssigneesAndSubtasks.cs, dapper:SELMELIN.Data/src/Repositories/TaskRepository.TaskDetails.cs, dapper:SELMELIN.Data/src/Repositories/TaskRepository.TaskDataAndSaving.cs, dapper:SELMELIN.Data/src/Repos
create view task_action_support_material_view as
select b.record_id,
       b.file_name,
       b.file_extension,
       b.is_deleted,
       b.smart_attach_info,
       b.task_action_header_id,
       (select h.smart_attach_materials from task_action_header h where h.task_action_id = b.task_action_header_id) as smart_attach_materials
from task_action_support_material b;

-- dapper:SELMELIN.Data/src/Repositories/TaskActionRepository.cs
create view task_action_target_view as
select b.target_type_id,
       b.target_id,
       case b.target_type_id
           when 1 then (select trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) from person p where p.person_id = b.target_id)
           when 2 then (select r.description from company_role r where r.role_id = b.target_id)
           when 3 then (select s.description from company_stores s where s.store_id = b.target_id)
           when 4 then (select a.description from company_store_area a where a.store_area_id = b.target_id)
           when 5 then (select g.description from company_store_group g where g.store_group_id = b.target_id)
       end as target,
       b.task_action_id
from task_action_target b;

-- dapper:SELMELIN.Data/src/Repositories/TaskActionTaskReminderRepository.cs
create view task_action_task_reminder_view as
select b.record_id,
       b.reminder_id,
       b.task_action_task_id,
       b.task_action_id,
       true as is_selected,
       b.reminder_date,
       r.hours,
       r.days,
       r.type as reminder_type,
       r.title,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id
from task_action_task_reminder b
left join company_reminder r on r.reminder_id = b.reminder_id;

-- dapper:SELMELIN.Data/src/Repositories/TaskActionWatcherRepository.cs
create view task_action_watcher_view as
select b.record_id,
       b.task_action_id,
       b.person_id,
       (select trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) from person p where p.person_id = b.person_id) as description,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       b.email_action_live,
       b.email_action_midlife
from task_action_watcher b;

-- map:SELMELIN.POCOs/src/TaskActionHeaderApprovalView.cs
create view task_approvals_view as
select b.task_action_id,
       b.title,
       b.priority,
       b.status,
       (select d.description from company_department d where d.id = b.department) as department,
       (select c.description from task_action_category c where c.id = b.category) as category,
       b.start_date,
       b.due_date,
       (select trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) from task_action_request_approval r join person p on p.person_id = r.person_id
         where r.task_action_id = b.task_action_id order by r.request_approval_date desc limit 1) as requestor,
       b.company_id,
       b.description
from task_action_header b
where b.is_deleted is not true;

-- dapper:SELMELIN.Data/src/Repositories/Classes/MyTaskList/TasklistTemplateRepository.cs
create view task_template_view as
select b.id,
       b.title,
       (select l.title from tasklist_library l where l.id = b.lib_id) as library_name,
       b.description,
       b.assignment_type,
       b.estimated_time,
       b.priority,
       b.parent_task_id,
       b.lib_id,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       b.is_deleted,
       b.is_active,
       b.is_quality,
       b.is_time,
       b.is_status,
       b.is_date,
       b.comments,
       b.is_comments,
       b.true_false,
       null::integer as task_id,
       null::integer as status,
       null::timestamp as start_date,
       null::timestamp as deadline
from task_template b;

-- dapper:SELMELIN.Data/src/Repositories/Classes/MyTaskList/TasklistLibraryRepository.cs
create view tasklist_library_view as
select b.id,
       b.title,
       b.description,
       b.library_group,
       b.library_group_b,
       b.library_group_c,
       b.difficulty_level,
       b.code,
       b.reference_code,
       b.create_date,
       b.create_user,
       b.last_update,
       b.last_user,
       b.company_id,
       b.is_deleted,
       b.is_active_record,
       (select x.title from tasklist_library_group_a x where x.id = b.library_group) as groupname,
       (select x.title from tasklist_library_group_b x where x.id = b.library_group_b) as groupname_b,
       (select x.title from tasklist_library_group_c x where x.id = b.library_group_c) as groupname_c,
       (select x.title from cat_difficulty_level x where x.id = b.difficulty_level) as difficultylevel,
       (select g.question_library_code_prefix from tasklist_generation_setting g limit 1) as question_library_code_prefix,
       (select g.question_library_last_seq_no::text from tasklist_generation_setting g limit 1) as question_library_last_seq_no,
       null::text as last_seq,
       null::text as auto_generate_code,
       null::text as comments,
       null::boolean as true_false,
       (select count(*) from task_template_add_library x where x.library_id = b.id and x.is_deleted = false)::integer as library_count,
       null::text as label,
       null::integer as library_id
from tasklist_library b;

-- map:SELMELIN.POCOs/src/CompanyUserLogViewMap.cs
create view view_scn_scorecard_imported_values_preimport_stage as
select b.create_date::date as create_date,
       b.batch_id::text as batch_ids,
       count(*)::integer as total_records,
       count(*) filter (where not b.has_error)::integer as succeeded_record,
       count(*) filter (where b.has_error)::integer as failed_record
from scn_scorecard_imported_values_preimport_stage b
group by b.create_date::date, b.batch_id;

-- map:SELMELIN.POCOs/src/CompanyUserLogDetailViewMap.cs
create view view_scn_scorecard_imported_values_preimport_stage_detail as
select b.batch_id,
       b.create_date,
       b.scorecard_code,
       b.scorecard_id,
       b.kpi_code,
       b.kpi_id,
       b.period_code,
       b.period_id,
       b.entity_code,
       b.entity_id,
       case when b.has_error then b.validation_outcome end as error_description
from scn_scorecard_imported_values_preimport_stage b;

