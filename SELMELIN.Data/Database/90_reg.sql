-- Company registration (RegistrationManager): a registration's id becomes the id of its company
-- (CompleteCompanyRegistration and RegistrationHPON make the company under rp.registration_id), so the
-- registrations draw their ids from the companies' sequence.
alter table registration_profiles alter column registration_id drop identity if exists;
alter table registration_profiles alter column registration_id set default nextval(pg_get_serial_sequence('company', 'company_id'));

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
