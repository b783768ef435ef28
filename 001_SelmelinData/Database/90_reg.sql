-- Company registration (RegistrationManager): a registration's id becomes the id of its company
-- (CompleteCompanyRegistration and RegistrationHPON make the company under rp.registration_id), so the
-- registrations draw their ids from the companies' sequence.
alter table registration_profiles alter column registration_id drop identity if exists;
alter table registration_profiles alter column registration_id set default nextval(pg_get_serial_sequence('company', 'company_id'));

create or replace function transfer_from_company_registration_to_company(p_registration_id integer) returns integer language plpgsql as
$$
declare r registration_company%rowtype;
begin
    select * into r from registration_company where registration_id = p_registration_id;
    if not found then
        return 0;
    end if;
    insert into company(company_id, parent_id, name, description, uid, comments, primeaddress, create_date, create_time,
                        verified, verified_date, verified_time, active, country_id, create_user, industry, is_public,
                        primary_contact, last_update, last_user)
    values (p_registration_id, 0, r.title, r.description, r.uid, r.comments, 0, now(), localtime,
            coalesce(r.verified, 0), coalesce(r.verified_date, now()), coalesce(r.verified_time, localtime), 1, coalesce(r.country_id, 0),
            coalesce(r.create_user, 0), 0, false, 0, now(), 0);
    update registration_company set company_id = p_registration_id, closed = 1 where registration_id = p_registration_id;
    if coalesce(r.person_id, 0) > 0 then
        insert into company_people(company_id, person_id, create_date) values (p_registration_id, r.person_id, now());
    end if;
    return p_registration_id;
end
$$;

-- Registration sets its company row's company_id to the registration's id; the map takes that key as made by
-- the database, so the database gives it the registration's id.
alter table registration_company alter column company_id drop identity if exists;

create or replace function registration_company_takes_registration_id() returns trigger language plpgsql as
$$
begin
    new.company_id := coalesce(new.registration_id, new.company_id);
    return new;
end
$$;

drop trigger if exists registration_company_takes_registration_id on registration_company;
create trigger registration_company_takes_registration_id before insert on registration_company
    for each row execute function registration_company_takes_registration_id();
