/*
 * Pairs a time zone entity with a detail copy. TimeZones carries a [Key] id and a State that
 * AutoMapper is told to ignore, and each class has a constructor that copies the four data fields
 * from the other.
 */
using System.ComponentModel.DataAnnotations;
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.Profile
{
        public class TimeZones : IObjectWithState
        { 
          [Key]
          public int timezone_id { get; set; }
          public string code { get; set; }
          public string description { get; set; }
          public int timediff { get; set; }
		  [IgnoreMap]public State State { get; set; }

        public TimeZones() { }
        /// <summary>
        /// State is not copied, so a TimeZones built from a detail keeps State at its default. A
        /// null argument throws on the first property read.
        /// </summary>
        public TimeZones(TimeZones_Detail data) 
        {
          timezone_id = data.timezone_id;
          code = data.code;
          description = data.description;
          timediff = data.timediff;

        }
    }

    public class TimeZones_Detail
    {
          public int timezone_id { get; set; }
          public string code { get; set; }
          public string description { get; set; }
          public int timediff { get; set; }

        public TimeZones_Detail() { }
        public TimeZones_Detail(TimeZones data)
        {
          timezone_id = data.timezone_id;
          code = data.code;
          description = data.description;
          timediff = data.timediff;
        }

    }
}
