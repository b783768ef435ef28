/*
 * Question-group entity that tracks its own state through IObjectWithState, with id marked as key
 * by the DataAnnotations Key attribute. State carries IgnoreMap so AutoMapper skips it. The
 * constructor taking a CATQuestionGroup_ADetail copies the other nine fields one to one and leaves
 * State at its default. A null argument throws NullReferenceException.
 */
using System;
using Binarytree.Data.Mapping;
using System.ComponentModel.DataAnnotations;
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.CAT
{
    public class QuestionGroup_A :  IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public string title { get; set; }
        public int titleoption { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        [IgnoreMap]
        public State State { get; set; }

        public QuestionGroup_A() { }
        public QuestionGroup_A(CATQuestionGroup_ADetail data)
        {
            this.id = data.id;
            this.title = data.title;
            this.titleoption = data.titleoption;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }
}
