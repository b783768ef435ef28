-- Task materials listed with a task carry the action they come from and whether they are the
-- action's own materials (MyTasksService.UploadSupportMaterial, TaskRepository.6).
alter table company_task_material add column if not exists task_action_id integer;
alter table company_task_material add column if not exists is_action_material boolean;
