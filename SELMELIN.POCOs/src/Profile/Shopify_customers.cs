/*
 * Holds customer data in a Shopify-style shape: Customers wraps a list of shopify_customer, and
 * shopify_customer_note stores key and value pairs against a customer_id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Profile
{
    public class Customers
    {
        public List<shopify_customer> customers { get; set; }
    }
    public class shopify_customer
    {
        /// <summary>
        /// A double holds whole numbers exactly only up to 2^53, so a larger id would lose
        /// precision here and in shopify_customer_note.customer_id.
        /// </summary>
        public double id { get; set; }

        public string first_name { get; set; }

        public string last_name { get; set; }

        public string email { get; set; }

        public bool accepts_marketing { get; set; }

        public string phone { get; set; }

        public string currency { get; set; }

        public string note { get; set; }

        public DateTime created_at { get; set; }

        public DateTime updated_at { get; set; }

        public bool is_deleted { get; set; }
    }

    public class shopify_customer_note
    {
        public int id { get; set; }

        public double customer_id { get; set; }

        public string key { get; set; }

        public string value { get; set; }

        public DateTime created_at { get; set; }

        public DateTime updated_at { get; set; }

        public bool is_deleted { get; set; }
    }
}
