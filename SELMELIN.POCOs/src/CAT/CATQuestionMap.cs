/*
 * Declares how CATQuestion is stored: the entity name is cat_question, and each explicitly listed
 * property maps to a column of the same name. The configuration runs in the constructor, so every
 * new instance rebuilds the same mapping. Properties without an explicit entry here are
 * company_id, is_deleted, auto_generate_code, store_item, LibraryVisibleToUser and State. Those
 * are left to the AutoMap() call at the end.
 */
using System.Linq;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs.CAT
{
    public class CATQuestionMap : EntityMap<CATQuestion>
    {
        public CATQuestionMap()
        {
            this.EntityName = "cat_question";
            // id is the key and read-only, and OrderBy sets a descending sort on it. For ids 3, 7
            // and 5, that order is 7, 5, 3.
            this.Map(f => f.id).Column("id").Key().ReadOnly().OrderBy(dbSortDirection.Descending);
            this.Map(f => f.que_description).Column("que_description");
            this.Map(f => f.code).Column("code");
            this.Map(f => f.reference_code).Column("reference_code");
            this.Map(f => f.que_hint_text).Column("que_hint_text");
            this.Map(f => f.que_comment).Column("que_comment");
            this.Map(f => f.que_type).Column("que_type");
            this.Map(f => f.que_group_a).Column("que_group_a");
            this.Map(f => f.que_group_b).Column("que_group_b");
            this.Map(f => f.que_group_c).Column("que_group_c");
            this.Map(f => f.difficulty_level).Column("difficulty_level");
            this.Map(f => f.library_id).Column("library_id");
            this.Map(f => f.library).Column("library");
            this.Map(f => f.is_active).Column("is_active");
            this.Map(f => f.is_randomize).Column("is_randomize");
            this.Map(f => f.combination_score).Column("combination_score");
            this.Map(f => f.groupname_a).Column("groupname_a");
            this.Map(f => f.groupname_b).Column("groupname_b");
            this.Map(f => f.groupname_c).Column("groupname_c");
            this.Map(f => f.difficultylevel_name).Column("difficultylevel_name");
            this.Map(f => f.question_code_prefix).Column("question_code_prefix");
            this.Map(f => f.question_last_seq_no).Column("question_last_seq_no");
            this.Map(f => f.last_seq).Column("last_seq");
            this.Map(f => f.description).Column("description");
            this.Map(f => f.comment).Column("comment");
            this.Map(f => f.default_point).Column("default_point");
            this.Map(f => f.correct_flag).Column("correct_flag");
            this.Map(f => f.question_id).Column("question_id");
            this.Map(f => f.choice_id).Column("choice_id");
            this.Map(f => f.choices_flag).Column("choices_flag");
            this.Map(f => f.create_user).Column("create_user");
            this.Map(f => f.create_date).Column("create_date");
            this.Map(f => f.last_user).Column("last_user");
            this.Map(f => f.last_update).Column("last_update");
            // Choices is a list of CATQuestionChoice, not a column, so it is excluded from the
            // table mapping.
            this.Map(f => f.Choices).Ignore();
            this.AutoMap();
        }
    }
}
