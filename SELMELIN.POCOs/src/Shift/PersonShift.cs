/*
 * Assigns a person to a shift on one work date and maps it to person_shift, keyed by
 * shift_person_id. The audit and company_id members come from SelmelinBaseEntity, since the map
 * uses them but PersonShift does not declare them.
 */
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SELMELIN.POCOs.Shift
{
    public class PersonShift : SelmelinBaseEntity
    {
        public int shift_person_id { get; set; }
        public int person_id { get; set; }
        public int shift_id { get; set; }
        public string code { get; set; }
        public DateTime work_date { get; set; }
        public string comment { get; set; }
        public bool is_deleted { get; set; }
    }

    public class PersonShiftMap : EntityMap<PersonShift>
    {
        public PersonShiftMap()
        {
            EntityName = "person_shift";
            // This map lists each property itself and has no AutoMap call. A new property needs
            // its own Map line to be bound the same way.
            Map(f => f.shift_person_id).Key().ReadOnly();
            Map(f => f.person_id);
            Map(f => f.shift_id);
            Map(f => f.work_date);
            Map(f => f.code);
            Map(f => f.comment);
            Map(f => f.create_user);
            Map(f => f.create_date);
            Map(f => f.last_user);
            Map(f => f.last_update);
            Map(f => f.company_id);
            Map(f => f.is_deleted);
        }
    }
}
