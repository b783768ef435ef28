-- Field types DatasourceManager switches on (DatasourceFieldType constants).
insert into datasource_fieldtype (fieldtype_id, fieldtype)
select v.id, v.name from (values (1, 'Integer'), (2, 'Numeric'), (3, 'Varchar'), (4, 'Blob'), (5, 'Boolean'), (6, 'Date')) v(id, name)
where not exists (select 1 from datasource_fieldtype f where f.fieldtype_id = v.id);
select setval(pg_get_serial_sequence('datasource_fieldtype', 'fieldtype_id'), (select max(fieldtype_id) from datasource_fieldtype));
