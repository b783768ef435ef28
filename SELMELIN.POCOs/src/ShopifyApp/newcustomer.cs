/*
 * Defines customer data shapes. newcustomer wraps one Shopifycustomer under a customer property,
 * which holds first and last name, email, phone and a verified_email flag. api_log is a separate
 * flat record of an API call: url, action, payload, invoking app, users, status text and creation
 * time.
 */
using System;
using System.ComponentModel.DataAnnotations;

using SELMELIN.POCOs.Helpers;
using System.ComponentModel.DataAnnotations.Schema;
using BTInfra.Data;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;

namespace SELMELIN.POCOs.ShopifyApp
{
    public class newcustomer
    {
        public Shopifycustomer customer{ get; set; }
    }
    public class Shopifycustomer
    {
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        public bool verified_email { get; set; }
    }

    public class api_log
    {
        public int id { get; set; }
        public string api_url { get; set; }
        public string action { get; set; }
        public string payload { get; set; }
        public string invoking_app { get; set; }
        public string users { get; set; }
        public string status { get; set; }
        public DateTime created_at { get; set; }
    }

}
