/*
 * Describes one SPIF type record: code, description and comment text, an is_deleted flag, creating
 * and last user ids with their timestamps, and company_id. Its State property implements
 * IObjectWithState and is excluded from AutoMapper mapping.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using AutoMapper;
using Binarytree.Data.Mapping;
using BTInfra.Data;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs.SpifNew
{
    public class SPIFType: IObjectWithState
    {
        [PrimaryKey]
        public int id { get; set; }

        public string code { get; set; }

        public string description { get; set; }

        public string comment { get; set; }
        public bool is_deleted { get; set; }

        public int create_user { get; set; }

        public int last_user { get; set; }

        public DateTime create_date { get; set; }

        public DateTime last_update { get; set; }

  
        public int company_id { get; set; }

        [Ignore]
        [IgnoreMap]
        public State State
        {
            get; set;
        }
    }
}
