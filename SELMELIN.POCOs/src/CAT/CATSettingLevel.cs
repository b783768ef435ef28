/*
 * Holds one level row linked to a setting through cat_setting_id, with a level reference, weight,
 * order, library scope and audit columns. Like CATSetting, it implements IObjectWithState and
 * keeps State out of AutoMapper. It converts from CATSettingLevelDetail by copying each field by
 * hand.
 */
using AutoMapper;
using BTInfra.Data;
using SELMELIN.POCOs.Helpers;
using System;

namespace SELMELIN.POCOs.CAT
{
    public class CATSettingLevel : IObjectWithState
    {
        [PrimaryKey]
        public int id { get; set; }
        public int cat_setting_id { get; set; }
        public int cat_level_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public int difficulty_level { get; set; }
        public int weight { get; set; }
        public bool active { get; set; }
        public int order { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        /// <summary>
        /// Both converting constructors copy is_entire_library and library_id as two separate
        /// values, and nothing here checks one against the other.
        /// </summary>
        public bool is_entire_library { get; set; }
        public int library_id { get; set; }

        [IgnoreMap]
        public State State { get; set; }

        public CATSettingLevel() { }

        /// <summary>
        /// Copies the 17 shared fields from a CATSettingLevelDetail. The detail's
        /// difficulty_level_label and status have no counterpart here and are dropped, and State
        /// stays at its default. A null model throws NullReferenceException.
        /// </summary>
        public CATSettingLevel(CATSettingLevelDetail model)
        {
            this.id = model.id;
            this.cat_setting_id = model.cat_setting_id;
            this.cat_level_id = model.cat_level_id;
            this.title = model.title;
            this.description = model.description;
            this.difficulty_level = model.difficulty_level;
            this.weight = model.weight;
            this.active = model.active;
            this.create_date = model.create_date;
            this.create_user = model.create_user;
            this.last_update = model.last_update;
            this.last_user = model.last_user;
            this.company_id = model.company_id;
            this.is_deleted = model.is_deleted;
            this.order = model.order;
            this.is_entire_library = model.is_entire_library;
            this.library_id = model.library_id;
        }
    }
}
