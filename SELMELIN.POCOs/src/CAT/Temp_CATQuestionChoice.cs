/*
 * Defines a question choice keyed by a nullable choice_id. It holds a point value, a correct flag,
 * the owning question_id, audit fields and the question's description and type.
 * Temp_CATQuestionChoiceDetail converts to and from it through paired constructors.
 * Temp_CATQuestionChoiceKo describes how its fields appear and are validated in a Knockout view
 * model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using BTInfra.Data;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs.CAT
{
    public class Temp_CATQuestionChoice : IObjectWithState
    {
        [PrimaryKey]
        public int? choice_id { get; set; }
        public string description { get; set; }
        public string comment { get; set; }
        /// <summary>
        /// Nullable, so a choice can have no point value; the client rule below caps a value at 100
        /// and does not require one.
        /// </summary>
        public int? default_point { get; set; }
        public bool correct_flag { get; set; }
        public int question_id { get; set; }
        public int que_flag { get; set; }
        /// <summary>
        /// Not filled by either constructor, so it stays null unless a caller assigns it.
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
        [IgnoreMap]
        public State State { get; set; }

        /// <summary>
        /// Copies the detail's fields one by one. que_flag, Questions and State are not assigned
        /// and keep their defaults, for example que_flag stays 0.
        /// </summary>
        public Temp_CATQuestionChoice(Temp_CATQuestionChoiceDetail data)
        {
            description = data.description;
            comment = data.comment;
            default_point = data.default_point;
            correct_flag = data.correct_flag;
            question_id = data.question_id;
            choice_id = data.choice_id;
            create_date = data.create_date;
            create_user = data.create_user;
            last_update = data.last_update;
            last_user = data.last_user;
            company_id = data.company_id;
            is_deleted = data.is_deleted;
            que_description = data.que_description;
            que_type = data.que_type;
            type = data.type;
        }

        public Temp_CATQuestionChoice()
        {
        }

    }

    /// <summary>
    /// Configures the Knockout model for Temp_CATQuestionChoice: explicit mappings and validation
    /// script first, then AutoMap.
    /// </summary>
    public class Temp_CATQuestionChoiceKo : KoObject<Temp_CATQuestionChoice>
    {
        public Temp_CATQuestionChoiceKo()
        {
            ObjectName = "cat_question_choice";
            // Both audit dates are read-only on the client and are formatted with moment.js in the
            // DD/MM/YYYY pattern.
            Map(f => f.create_date).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
            Map(f => f.last_update).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
            // Holds JavaScript that applies knockout-validation extenders to the model's
            // observables. default_point gets a max rule of 100, so 100 passes and 101 fails with
            // the given message. description gets a required rule. The \r\n breaks and leading
            // spaces only shape the emitted script.
            Extends = " self.default_point.extend({\r\n" +
                            "                            max:{\r\n" +
                                "                                message: 'Value cannot be greater than 100.',\r\n" +
                                "                                params: 100\r\n" +
                            "                            }\r\n" +
                         "                         });\r\n" +
                        "                        self.description.extend({\r\n" +
                        "                        required: {\r\n" +
                                    "                                    message: 'This field is required'\r\n" +
                                    "                                    }\r\n" +
                        "                        });\r\n" +
                       "                       ";
            AutoMap();
        }
    }
}
