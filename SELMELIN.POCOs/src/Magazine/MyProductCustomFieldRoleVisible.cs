/*
 * Holds a role id with creation and update audit columns and a company id; unlike its sibling
 * entities it has neither a [Key] attribute nor an is_deleted flag.
 */
using BTInfra.Data;
using AutoMapper;
using System;

namespace SELMELIN.POCOs.Magazine
{
    public class MyProductCustomFieldRoleVisible : IObjectWithState
    {
        public int id { get; set; }
        public int role_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        [IgnoreMap]
        public State State { get; set; }
    }
}
