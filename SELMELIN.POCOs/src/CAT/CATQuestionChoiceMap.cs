/*
 * Maps CATQuestionChoice properties to the columns of the cat_question_choice entity, each column
 * taking its property's name. The Questions property is excluded from the mapping. AutoMap is
 * called after all the explicit mappings.
 */
using AutoMapper;
using BTInfra.Data;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;
using System.ComponentModel.DataAnnotations;
using Binarytree.Data;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs.CAT
{
	public class CATQuestionChoiceMap : EntityMap<CATQuestionChoice>
	{
        public CATQuestionChoiceMap()
        {
            EntityName = "cat_question_choice";

            // choice_id is the key column. It is flagged read-only for dbCommandType.All and also
            // sets the ascending sort order.
            Map(f => f.choice_id).Column("choice_id").Key().ReadOnly(dbCommandType.All).OrderBy(dbSortDirection.Ascending);
            Map(f => f.description).Column("description");
            Map(f => f.comment).Column("comment");
            Map(f => f.default_point).Column("default_point");
            Map(f => f.correct_flag).Column("correct_flag");
            Map(f => f.question_id).Column("question_id");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.que_type).Column("que_type");
            Map(f => f.que_description).Column("que_description");

            // Questions is marked Ignore so it is not mapped as a column of cat_question_choice.
            Map(f => f.Questions).Ignore();

            AutoMap();
        }
	}
}
