-- Magazine (articles, events, product catalogue, members): schema their repositories need.

-- ProductParamsRepository: the custom field values of one product, one row per product.
create table if not exists mag_product_params
(
    product_id integer primary key,
    text_parametre_1 text,
    text_parametre_2 text,
    text_parametre_3 text,
    text_parametre_4 text,
    text_parametre_5 text,
    text_parametre_6 text,
    text_parametre_7 text,
    text_parametre_8 text,
    text_parametre_9 text,
    text_parametre_10 text,
    int_parametre_1 integer,
    int_parametre_2 integer,
    int_parametre_3 integer,
    int_parametre_4 integer,
    int_parametre_5 integer,
    int_parametre_6 integer,
    int_parametre_7 integer,
    int_parametre_8 integer,
    int_parametre_9 integer,
    int_parametre_10 integer,
    master_list_parametre_1 integer,
    master_list_parametre_2 integer,
    master_list_parametre_3 integer,
    master_list_parametre_4 integer,
    master_list_parametre_5 integer,
    master_list_parametre_6 integer,
    master_list_parametre_7 integer,
    master_list_parametre_8 integer,
    master_list_parametre_9 integer,
    master_list_parametre_10 integer,
    master_list_parametre_11 integer,
    master_list_parametre_12 integer,
    master_list_parametre_13 integer,
    master_list_parametre_14 integer,
    master_list_parametre_15 integer,
    master_list_parametre_16 integer,
    create_date timestamp,
    create_user integer,
    last_update timestamp,
    last_user integer,
    company_id integer
);

-- ProductParamsRepository.GetTicketParamDetail: the values with the titles of the chosen master list items.
create or replace view mag_product_params_view as
select p.*,
       (select title from master_list_item where id = p.master_list_parametre_1) as master_list_title_1,
       (select title from master_list_item where id = p.master_list_parametre_2) as master_list_title_2,
       (select title from master_list_item where id = p.master_list_parametre_3) as master_list_title_3,
       (select title from master_list_item where id = p.master_list_parametre_4) as master_list_title_4,
       (select title from master_list_item where id = p.master_list_parametre_5) as master_list_title_5,
       (select title from master_list_item where id = p.master_list_parametre_6) as master_list_title_6,
       (select title from master_list_item where id = p.master_list_parametre_7) as master_list_title_7,
       (select title from master_list_item where id = p.master_list_parametre_8) as master_list_title_8,
       (select title from master_list_item where id = p.master_list_parametre_9) as master_list_title_9,
       (select title from master_list_item where id = p.master_list_parametre_10) as master_list_title_10,
       (select title from master_list_item where id = p.master_list_parametre_11) as master_list_title_11,
       (select title from master_list_item where id = p.master_list_parametre_12) as master_list_title_12,
       (select title from master_list_item where id = p.master_list_parametre_13) as master_list_title_13,
       (select title from master_list_item where id = p.master_list_parametre_14) as master_list_title_14,
       (select title from master_list_item where id = p.master_list_parametre_15) as master_list_title_15,
       (select title from master_list_item where id = p.master_list_parametre_16) as master_list_title_16
from mag_product_params p;

-- ProductCustomFieldRoleVisibleRepository keeps one row per field (id) and role; its delete matches both.
alter table mag_product_custom_field_role_visible drop constraint if exists mag_product_custom_field_role_visible_pkey;
alter table mag_product_custom_field_role_visible add primary key (id, role_id);
