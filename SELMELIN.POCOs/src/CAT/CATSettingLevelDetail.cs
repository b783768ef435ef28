/*
 * Mirrors CATSettingLevel and adds a difficulty_level_label and a status string that the entity
 * does not store. Its constructor copies the 17 shared fields from a CATSettingLevel, and
 * CATSettingLevel has the reverse constructor, so the two convert field by field.
 */
using System;

namespace SELMELIN.POCOs.CAT
{
    public class CATSettingLevelDetail
    {
        public int id { get; set; }
        public int cat_setting_id { get; set; }
        public int cat_level_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public int difficulty_level { get; set; }
        /// <summary>
        /// The converting constructor does not set this, so it stays null until it is filled
        /// separately. It is also lost when converting back to CATSettingLevel.
        /// </summary>
        public string difficulty_level_label { get; set; }
        public int weight { get; set; }
        public bool active { get; set; }
        public int order { get; set; }
        /// <summary>
        /// The constructor likewise leaves status null, and CATSettingLevel has no property to hold
        /// it.
        /// </summary>
        public string status { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public bool is_entire_library { get; set; }
        public int library_id { get; set; }
        public CATSettingLevelDetail() { }

        /// <summary>
        /// A null model throws NullReferenceException at the first read.
        /// </summary>
        public CATSettingLevelDetail(CATSettingLevel model)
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
