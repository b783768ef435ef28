/*
 * Represents a difficulty level in two shapes that share nine fields: an id, a title, a
 * description, audit fields and an is_deleted flag. DifficultyLevel is the data-layer object with
 * a [Key] id and a State property. DifficultyLevelDetail is a flat carrier without them. Each
 * constructor copies all nine fields from the other shape.
 */
using System;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using BTInfra.Data;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;
using Binarytree.Data;

namespace SELMELIN.POCOs.CAT
{
	public class DifficultyLevel : IObjectWithState
	{
        public DifficultyLevel()
        {

        }

        /// <summary>
        /// Copies the fields one by one. It must list the same fields as the DifficultyLevelDetail
        /// constructor, or a round trip loses data.
        /// </summary>
        public DifficultyLevel(DifficultyLevelDetail data)
        {
            id = data.id;
            title = data.title;
            description = data.description;
            create_date = data.create_date;
            create_user = data.create_user;
            last_update = data.last_update;
            last_user = data.last_user;
            company_id = data.company_id;
            is_deleted = data.is_deleted;

        }

        [Key]
        public int id { get; set; }

        public string title { get; set; }

        public string description { get; set; }

        public DateTime create_date { get; set; }

        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        public bool is_deleted { get; set; }

        /// <summary>
        /// [IgnoreMap] keeps AutoMapper off State, and neither constructor sets it, so it holds its
        /// default after conversion.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }
    }

public class DifficultyLevelDetail
{
    public DifficultyLevelDetail()
    { 

    }

    /// <summary>
    /// Mirror of the DifficultyLevel constructor. State is dropped because this class has no such
    /// property.
    /// </summary>
    public DifficultyLevelDetail(DifficultyLevel data)
    {
        id = data.id;
        title = data.title;
        description = data.description;
        create_date = data.create_date;
        create_user = data.create_user;
        last_update = data.last_update;
        last_user = data.last_user;
        company_id = data.company_id;
        is_deleted = data.is_deleted;

    }


    public int id { get; set; }

    public string title { get; set; }

    public string description { get; set; }

    public DateTime create_date { get; set; }

    public int create_user { get; set; }

    public DateTime last_update { get; set; }

    public int last_user { get; set; }

    public int company_id { get; set; }

    public bool is_deleted { get; set; }
}
}
