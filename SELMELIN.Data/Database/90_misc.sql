-- What the messaging, registration and schedule files need beyond the files before this one.

-- The messages grid (SearchEngine.SearchMessages): the messages of one folder of the person, as recipient in the inbox
-- and archive (1, 2), as sender in the sent and drafts folders (3, 4), as messagingManager's GetInbox and GetSent do,
-- one row a message with its sender and (of the sent folder's row for each recipient) its first recipient. p_filter is
-- a condition on messaging_message, sender and receipient (the names the grid's filters use); p_limit is the page.
create or replace function search_messages(p_person_id text, p_folder_id text, p_filter text, p_limit text)
returns table(message_id integer, subject text, messagecontent text, sender text, recipient text, messagedate timestamp,
              messagetime time, read integer, sendername text, recipientname text, folder_id text, allrecipientsname text,
              allrecipients_id text, senderid integer)
language plpgsql stable as
$$
begin
    return query execute
       'select distinct on (messaging_message.message_id) messaging_message.message_id, messaging_message.subject, messaging_message.message, sender.username, receipient.username,
               messaging_message.create_date, messaging_message.create_time, r.read,
               trim(coalesce(sender.first_name, '''') || '' '' || coalesce(sender.last_name, '''')),
               trim(coalesce(receipient.first_name, '''') || '' '' || coalesce(receipient.last_name, '''')),
               r.folder_id::text,
               (select string_agg(trim(coalesce(p.first_name, '''') || '' '' || coalesce(p.last_name, '''')), '','' order by p.person_id)
                  from person p where p.person_id::text = any (string_to_array(messaging_message.recipients, '',''))),
               messaging_message.recipients, messaging_message.person_id
          from messaging_recipient r
          join messaging_message on messaging_message.message_id = r.message_id
          left join person sender on sender.person_id = messaging_message.person_id
          left join person receipient on receipient.person_id = r.person_id
         where r.folder_id = $1 and (case when $1 in (3, 4) then messaging_message.person_id else r.person_id end) = $2 and ('
       || coalesce(nullif(p_filter, ''), 'true') || ') order by messaging_message.message_id desc, r.recipient_order ' || coalesce(p_limit, '')
    using p_folder_id::integer, p_person_id::integer;
end
$$;
