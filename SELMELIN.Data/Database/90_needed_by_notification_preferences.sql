-- Notification preferences hold the name of a kind of notification ("Your Order", "Rewards" ...).
alter table notification_preferences alter column value type text;
