/*
 * Describes one SPIF family record with code, description, comment, an is_deleted flag, audit
 * fields and company_id. Its members match SPIFCategory, SPIFGroup, SPIFScope and SPIFType one for
 * one, and none of its strings carries a length limit.
 */
using AutoMapper;
using Binarytree.Data.Mapping;
using BTInfra.Data;
using SELMELIN.POCOs.Helpers;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SELMELIN.POCOs.SpifNew
{
    public class SPIFFamily : IObjectWithState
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
