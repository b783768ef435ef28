/*
 * Plain holder for one question text, a boolean answer and a list of choice records, with no logic
 * beyond its empty constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.CAT
{
    public class CATAnswerDetailDTO2
    {
        public Int32 cat_answer_detail_id { get; set; }

        public String Question { get; set; }

        public Boolean Answer { get; set; }

        public List<CATAnswerChoiceDetailDTOEE> choices { get; set; }


        public CATAnswerDetailDTO2()
        {
        }
    }
}
