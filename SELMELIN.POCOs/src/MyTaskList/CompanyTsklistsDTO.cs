/*
 * Transfer shape for a task-list item with its dates, quality and comment fields, plus end_date
 * and currentTaskStatusId, which neither the entity nor the detail class has. It has no copying
 * constructor, so its values are filled through property setters.
 */
using System;
using AutoMapper;
using BTInfra;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MyTaskList
{
    public class CompanyTsklistsDTO
    {
        public int id { get; set; }
        public string title { get; set; }
        public string library_name { get; set; }
        public string description { get; set; }
        public int lib_id { get; set; }
        public int task_template_id { get; set; }
        public System.DateTime start_date { get; set; }
        public System.DateTime end_date { get; set; }
        public System.DateTime release_date { get; set; }
        public System.DateTime deadline { get; set; }
        public System.DateTime start_time { get; set; }
        public System.DateTime end_time { get; set; }
        public int quality_value { get; set; }
        public string comments { get; set; }
        public bool true_false { get; set; }
        public string quality { get; set; }
        public int currentTaskStatusId { get; set; }
       

        public CompanyTsklistsDTO() { }

       
    }
}
