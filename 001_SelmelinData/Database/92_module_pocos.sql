-- Column types the magazine product POCOs (002_SELMELINPOCOs/src/Magazine/Products) map to.
alter table mag_product alter column price_initial type real using nullif(price_initial, '')::real;
alter table mag_product alter column price_wholesale type real using nullif(price_wholesale, '')::real;
alter table mag_product alter column price_net type real using nullif(price_net, '')::real;
alter table mag_product alter column price_final type real using nullif(price_final, '')::real;
alter table mag_product alter column character_fact_no type text;
alter table mag_product_attachment alter column file_data type bytea using convert_to(file_data, 'UTF8');
alter table mag_product_category_attachment alter column file_data type bytea using convert_to(file_data, 'UTF8');
alter table mag_product_custom_field_setting alter column param_type type integer using param_type::integer;
