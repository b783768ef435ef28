-- Part E2: schema the repositories brought in by part E2 need.

-- TaskPendingMaterialRepository stores the uploaded bytes (TaskPendingMaterial.file_data is byte[]).
alter table company_pending_task_material alter column file_data type bytea using convert_to(file_data, 'UTF8');
