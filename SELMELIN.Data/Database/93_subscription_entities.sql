-- The EF entities sys_company_subscription and sys_subscription_detail carry a sys_subscription navigation
-- with no foreign key mapped, so EF reads and writes it as column sys_subscription_id.
alter table sys_subscription_detail add column if not exists sys_subscription_id int;
alter table sys_company_subscription add column if not exists sys_subscription_id int;
