/*
 * A level record comes in two shapes that convert into each other through constructors copying
 * twelve fields one to one, among them difficulty_level, weight and active. The detail shape adds
 * difficulty_level_label and is_selected, which neither constructor sets. After conversion they
 * are therefore null and false, and they are dropped when converting back.
 */
namespace SELMELIN.POCOs.CAT
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using AutoMapper;
    using DataAnnotationsExtensions;
    using BTInfra.Data;
    using SELMELIN.POCOs.Helpers;

    public class CATLevel : IObjectWithState
    {
        [PrimaryKey]
        public Int32 id { get; set; }

        public String title { get; set; }

        public String description { get; set; }

        public Int32 difficulty_level { get; set; }

        public Int32 weight { get; set; }

        public bool active { get; set; }

        public DateTime create_date { get; set; }

        public Int32 create_user { get; set; }

        public DateTime last_update { get; set; }

        public Int32 last_user { get; set; }

        public Int32 company_id { get; set; }

        public Boolean is_deleted { get; set; }

        /// <summary>
        /// IgnoreMap keeps AutoMapper off this property, and the constructors do not set it either,
        /// so it holds its default until assigned.
        /// </summary>
        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }


        public CATLevel() { }


        /// <summary>
        /// Copies the twelve shared fields as given, with no range check on difficulty_level or
        /// weight; a null model throws NullReferenceException.
        /// </summary>
        public CATLevel(CATLevelDetail model)
        {
            id = model.id;
            title = model.title;
            description = model.description;
            difficulty_level = model.difficulty_level;
            weight = model.weight;
            active = model.active;
            create_date = model.create_date;
            create_user = model.create_user;
            last_update = model.last_update;
            last_user = model.last_user;
            company_id = model.company_id;
            is_deleted = model.is_deleted;

        }

      
    }


    public class CATLevelDetail
    {
        public Int32 id { get; set; }

        public String title { get; set; }

        public String description { get; set; }

        public Int32 difficulty_level { get; set; }

        /// <summary>
        /// Exists only on the detail, and these constructors never derive its text from
        /// difficulty_level, so it stays null unless the caller fills it.
        /// </summary>
        public string difficulty_level_label { get; set; }

        public Int32 weight { get; set; }

        public bool active { get; set; }

        public DateTime create_date { get; set; }

        public Int32 create_user { get; set; }

        public DateTime last_update { get; set; }

        public Int32 last_user { get; set; }

        public Int32 company_id { get; set; }

        public Boolean is_deleted { get; set; }

        /// <summary>
        /// Is false after conversion, since the entity side has no such field to copy from.
        /// </summary>
        public bool is_selected { get; set; }

        public CATLevelDetail() { }


        public CATLevelDetail(CATLevel model)
        {
            id = model.id;
            title = model.title;
            description = model.description;
            difficulty_level = model.difficulty_level;
            weight = model.weight;
            active = model.active;
            create_date = model.create_date;
            create_user = model.create_user;
            last_update = model.last_update;
            last_user = model.last_user;
            company_id = model.company_id;
            is_deleted = model.is_deleted;
        }
    }
}
