-- Schema TaskPendingMaterialRepository needs.

-- TaskPendingMaterialRepository stores the uploaded bytes (TaskPendingMaterial.file_data is byte[]).
alter table company_pending_task_material alter column file_data type bytea using convert_to(file_data, 'UTF8');
