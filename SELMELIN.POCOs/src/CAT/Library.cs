/*
 * Persistence entities and their Detail counterparts for libraries, question groups, library
 * visibility entries and question choices. Each entity implements IObjectWithState and marks State
 * with AutoMapper's ignore attribute, so AutoMapper skips it when building that type. Every entity
 * and Detail pair also converts without a mapper through constructors that copy fields one by one.
 * These copies are shallow, so strings and lists end up shared. The copy constructors never set
 * State, and they throw NullReferenceException when given null.
 */
using BTInfra.Data;
using SELMELIN.POCOs.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace SELMELIN.POCOs.CAT
{
    /// <summary>
    /// The DataAnnotations Key attribute marks id as the primary key of this entity.
    /// </summary>
    public class LibraryGroup : IObjectWithState
    {
        [System.ComponentModel.DataAnnotations.Key]
        public int id { get; set; }
        public string title { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        /// <summary>
        /// AutoMapper skips State, and the copy constructor below does not assign it, so a group
        /// built from a LibraryGroupDetail keeps State at its default until the caller sets it.
        /// </summary>
        [AutoMapper.IgnoreMapAttribute]
        public State State { get; set; }
        /// <summary>
        /// type and titleoption are plain ints, and no range or allowed set is enforced in this
        /// class.
        /// </summary>
        public int type { get; set; }
        public int titleoption { get; set; }

        /// <summary>
        /// Leaves every field at its default: 0 for ints, false for is_deleted, null for title and
        /// DateTime.MinValue for the dates.
        /// </summary>
        public LibraryGroup() { }
        /// <summary>
        /// Copies all ten data fields from the detail. title is a string, so both objects refer to
        /// the same immutable value.
        /// </summary>
        public LibraryGroup(LibraryGroupDetail data)
        {
            this.id = data.id;
            this.title = data.title;
            this.type = data.type;
            this.titleoption = data.titleoption;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    /// <summary>
    /// Holds the same ten fields as LibraryGroup but has no State, so a round trip through this
    /// class always loses the entity's State.
    /// </summary>
    public class LibraryGroupDetail
    {
        public int id { get; set; }
        public string title { get; set; }
        public int type { get; set; }
        public int titleoption { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        public LibraryGroupDetail() { }
        /// <summary>
        /// Reverse of the LibraryGroup(LibraryGroupDetail) constructor. It copies the same ten
        /// fields, so converting there and back gives equal field values.
        /// </summary>
        public LibraryGroupDetail(LibraryGroup data)
        {
            this.id = data.id;
            this.title = data.title;
            this.type = data.type;
            this.titleoption = data.titleoption;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    /// <summary>
    /// Same field set as LibraryGroup. It converts only through its own QuestionGroupDetail
    /// constructors, not through the library types.
    /// </summary>
    public class QuestionGroup : IObjectWithState
    {
        [System.ComponentModel.DataAnnotations.Key]
        public int id { get; set; }
        public string title { get; set; }
        public int type { get; set; }
        public int titleoption { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        [AutoMapper.IgnoreMapAttribute]
        public State State { get; set; }

        public QuestionGroup() { }
        /// <summary>
        /// Copies all ten data fields from the detail and leaves State at its default.
        /// </summary>
        public QuestionGroup(QuestionGroupDetail data)
        {
            this.id = data.id;
            this.title = data.title;
            this.type = data.type;
            this.titleoption = data.titleoption;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    /// <summary>
    /// Mirrors QuestionGroup without State, in the same way LibraryGroupDetail mirrors
    /// LibraryGroup.
    /// </summary>
    public class QuestionGroupDetail
    {
        public int id { get; set; }
        public string title { get; set; }
        public int type { get; set; }
        public int titleoption { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        public QuestionGroupDetail() { }
        /// <summary>
        /// Copies the ten data fields back out of the entity and drops State, since this class has
        /// no place to hold it.
        /// </summary>
        public QuestionGroupDetail(QuestionGroup data)
        {
            this.id = data.id;
            this.title = data.title;
            this.type = data.type;
            this.titleoption = data.titleoption;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    /// <summary>
    /// Same shape as QuestionGroup, but its detail partner is named CATQuestionGroup_CDetail, so
    /// the pairing follows the constructor signatures rather than a shared name pattern.
    /// </summary>
    public class QuestionGroup_C : IObjectWithState
    {
        [System.ComponentModel.DataAnnotations.Key]
        public int id { get; set; }
        public string title { get; set; }
        public int type { get; set; }
        public int titleoption { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        [AutoMapper.IgnoreMapAttribute]
        public State State { get; set; }

        public QuestionGroup_C() { }
        /// <summary>
        /// Copies the ten data fields from CATQuestionGroup_CDetail and leaves State at its
        /// default.
        /// </summary>
        public QuestionGroup_C(CATQuestionGroup_CDetail data)
        {
            this.id = data.id;
            this.title = data.title;
            this.type = data.type;
            this.titleoption = data.titleoption;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    /// <summary>
    /// Detail partner of QuestionGroup_C with the same ten fields and no State.
    /// </summary>
    public class CATQuestionGroup_CDetail
    {
        public int id { get; set; }
        public string title { get; set; }
        public int type { get; set; }
        public int titleoption { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        public CATQuestionGroup_CDetail() { }
        /// <summary>
        /// Reverse copy from QuestionGroup_C. State is dropped.
        /// </summary>
        public CATQuestionGroup_CDetail(QuestionGroup_C data)
        {
            this.id = data.id;
            this.title = data.title;
            this.type = data.type;
            this.titleoption = data.titleoption;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    /// <summary>
    /// Same shape as QuestionGroup_C. It pairs with CATQuestionGroup_BDetail, so the B and C
    /// variants never convert into each other.
    /// </summary>
    public class QuestionGroup_B : IObjectWithState
    {
        [System.ComponentModel.DataAnnotations.Key]
        public int id { get; set; }
        public string title { get; set; }
        public int type { get; set; }
        public int titleoption { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        [AutoMapper.IgnoreMapAttribute]
        public State State { get; set; }

        public QuestionGroup_B() { }
        /// <summary>
        /// Copies the ten data fields from CATQuestionGroup_BDetail and leaves State at its
        /// default.
        /// </summary>
        public QuestionGroup_B(CATQuestionGroup_BDetail data)
        {
            this.id = data.id;
            this.title = data.title;
            this.type = data.type;
            this.titleoption = data.titleoption;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    /// <summary>
    /// Detail partner of QuestionGroup_B with the same ten fields and no State.
    /// </summary>
    public class CATQuestionGroup_BDetail
    {
        public int id { get; set; }
        public string title { get; set; }
        public int type { get; set; }
        public int titleoption { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        public CATQuestionGroup_BDetail() { }
        /// <summary>
        /// Reverse copy from QuestionGroup_B. State is dropped.
        /// </summary>
        public CATQuestionGroup_BDetail(QuestionGroup_B data)
        {
            this.id = data.id;
            this.title = data.title;
            this.type = data.type;
            this.titleoption = data.titleoption;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    /// <summary>
    /// Entry linking a library_id to a question through cat_que_id, ordered by display_order. It
    /// also holds a label that its Detail class has no field for.
    /// </summary>
    public class CATQuestionLibraryVisibleTo : IObjectWithState
    {
        [System.ComponentModel.DataAnnotations.Key]
        public int id { get; set; }
        public int library_id { get; set; }
        public string label { get; set; }
        public int cat_que_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public int display_order { get; set; }
        [AutoMapper.IgnoreMapAttribute]
        public State State { get; set; }
        /// <summary>
        /// AutoMapper also skips cat_question_add_library_id, and neither constructor sets it, so
        /// it stays 0 unless the caller assigns it directly.
        /// </summary>
        [AutoMapper.IgnoreMapAttribute]
        public int cat_question_add_library_id { get; set; }

        public CATQuestionLibraryVisibleTo() { }
        /// <summary>
        /// Copies ten fields from the detail. label stays null, cat_question_add_library_id stays 0
        /// and State keeps its default, because the detail offers no value for them here.
        /// </summary>
        public CATQuestionLibraryVisibleTo(CATQuestionLibraryVisibleToDetail data)
        {
            this.id = data.id;
            this.library_id = data.library_id;
            this.cat_que_id = data.cat_que_id;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.display_order = data.display_order;
        }
    }

    /// <summary>
    /// Unlike the other Detail classes, this one carries State, again skipped by AutoMapper.
    /// Neither copy constructor transfers it in either direction.
    /// </summary>
    public class CATQuestionLibraryVisibleToDetail
    {
        public int id { get; set; }
        public int library_id { get; set; }
        public int cat_que_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public int display_order { get; set; }
        [AutoMapper.IgnoreMapAttribute]
        public State State { get; set; }

        public CATQuestionLibraryVisibleToDetail() { }
        /// <summary>
        /// Copies the same ten fields back. The entity's label and cat_question_add_library_id are
        /// lost, and this object's State stays at its default instead of taking the entity's.
        /// </summary>
        public CATQuestionLibraryVisibleToDetail(CATQuestionLibraryVisibleTo data)
        {
            this.id = data.id;
            this.library_id = data.library_id;
            this.cat_que_id = data.cat_que_id;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.display_order = data.display_order;
        }
    }

    /// <summary>
    /// choice_id is a nullable int marked with PrimaryKey rather than the DataAnnotations Key used
    /// by the other entities, so it can be null before a value is assigned. default_point is
    /// nullable too, so a missing point is distinct from 0.
    /// </summary>
    public class CATQuestionChoice : IObjectWithState
    {
        [PrimaryKey]
        public int? choice_id { get; set; }
        public string description { get; set; }
        public string comment { get; set; }
        public int? default_point { get; set; }
        public bool correct_flag { get; set; }
        public int question_id { get; set; }
        public int que_flag { get; set; }
        /// <summary>
        /// Questions is never set by the copy constructor, so it stays null after conversion, and
        /// callers must check for null before enumerating it.
        /// </summary>
        public List<CATQuestion> Questions { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public string que_description { get; set; }
        public int que_type { get; set; }
        public int type { get; set; }
        public string image_data { get; set; }
        /// <summary>
        /// Boolean is the same type as bool, so is_used_question behaves like the other flags.
        /// </summary>
        public Boolean is_used_question { get; set; }
        [AutoMapper.IgnoreMapAttribute]
        public State State { get; set; }

        public CATQuestionChoice() { }
        /// <summary>
        /// Copies sixteen fields from the detail, including the nullable choice_id and
        /// default_point as they are. que_flag stays 0, Questions and image_data stay null, and
        /// State keeps its default, so a caller that needs these must set them after construction.
        /// </summary>
        public CATQuestionChoice(CATQuestionChoiceDetail data)
        {
            this.description = data.description;
            this.comment = data.comment;
            this.default_point = data.default_point;
            this.correct_flag = data.correct_flag;
            this.question_id = data.question_id;
            this.choice_id = data.choice_id;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.que_description = data.que_description;
            this.que_type = data.que_type;
            this.type = data.type;
            this.is_used_question = data.is_used_question;
        }
    }
}
