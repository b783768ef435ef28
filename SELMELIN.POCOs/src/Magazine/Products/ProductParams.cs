/*
 * Stores one product's parameter values in fixed numbered slots: ten strings, ten ints and sixteen
 * master list ints, plus audit and company columns and State. Unlike the other stored rows here,
 * it has no [Key] attribute and no id or is_deleted column. The number of parameters is fixed by
 * the properties, so adding a parameter means adding a property.
 */
using AutoMapper;
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs.Magazine.Products
{
    /// <summary>
    /// Stored parameter set of one product: ten text, ten integer and sixteen master list slots.
    /// ProductParamsDetail is built from it.
    /// </summary>
    public class ProductParams : IObjectWithState
    {
        /// <summary>
        /// product_id is the only identifying column. Because no [Key] attribute is present, the
        /// key is set outside this class.
        /// </summary>
        public int product_id { get; set; }
        public string text_parametre_1 { get; set; }
        public string text_parametre_2 { get; set; }
        public string text_parametre_3 { get; set; }
        public string text_parametre_4 { get; set; }
        public string text_parametre_5 { get; set; }
        public string text_parametre_6 { get; set; }
        public string text_parametre_7 { get; set; }
        public string text_parametre_8 { get; set; }
        public string text_parametre_9 { get; set; }
        public string text_parametre_10 { get; set; }
        /// <summary>
        /// The int slots default to 0, so an unused slot and a stored zero look the same.
        /// </summary>
        public int int_parametre_1 { get; set; }
        public int int_parametre_2 { get; set; }
        public int int_parametre_3 { get; set; }
        public int int_parametre_4 { get; set; }
        public int int_parametre_5 { get; set; }
        public int int_parametre_6 { get; set; }
        public int int_parametre_7 { get; set; }
        public int int_parametre_8 { get; set; }
        public int int_parametre_9 { get; set; }
        public int int_parametre_10 { get; set; }
        /// <summary>
        /// There are sixteen master list slots, against ten for each of the other kinds. They are
        /// plain ints with the same default of 0.
        /// </summary>
        public int master_list_parametre_1 { get; set; }
        public int master_list_parametre_2 { get; set; }
        public int master_list_parametre_3 { get; set; }
        public int master_list_parametre_4 { get; set; }
        public int master_list_parametre_5 { get; set; }
        public int master_list_parametre_6 { get; set; }
        public int master_list_parametre_7 { get; set; }
        public int master_list_parametre_8 { get; set; }
        public int master_list_parametre_9 { get; set; }
        public int master_list_parametre_10 { get; set; }
        public int master_list_parametre_11 { get; set; }
        public int master_list_parametre_12 { get; set; }
        public int master_list_parametre_13 { get; set; }
        public int master_list_parametre_14 { get; set; }
        public int master_list_parametre_15 { get; set; }
        public int master_list_parametre_16 { get; set; }
        /// <summary>
        /// These dates are non-nullable DateTime, so a row whose dates were never set carries
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }

        /// <summary>
        /// State is left out of AutoMapper mapping, so it never travels into a mapped object.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }
    }
}
