/*
 * Describes one status row with a code, a description, an integer order and audit fields. Unlike
 * the other SPIF lookups, its key is named status_id and it has no company_id, comment or
 * is_deleted.
 */
using AutoMapper;
using Binarytree.Data.Mapping;
using BTInfra.Data;
using SELMELIN.POCOs.Helpers;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace SELMELIN.POCOs.SpifNew
{
    public class SPIFStatus : IObjectWithState
    {
        [PrimaryKey]
        public int status_id { get; set; }
        public string status_code { get; set; }
        public string description { get; set; }
        public int order { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }

        [Ignore]
        [IgnoreMap]
        public State State
        {
            get; set;
        }
    }
}
