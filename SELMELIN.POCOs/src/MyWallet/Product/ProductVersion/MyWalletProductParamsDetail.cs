/*
 * Carries one product's parameter values as a plain object behind IMyWalletProductParams. It holds
 * ten text slots, ten integer slots, sixteen integer master-list slots each paired with a string
 * title, and product, company and audit fields. It is filled either property by property after the
 * empty constructor, or in one step by the constructor that copies every property from a
 * MyWalletProductParams instance. Nothing is validated or computed: each value stays exactly as it
 * was assigned or copied.
 */
using System;

namespace SELMELIN.POCOs.MyWallet.Product.ProductVersion
{
    /// <summary>
    /// Detail view of the product parameters, used to pass values out of the stored entity without
    /// its tracking state.
    /// </summary>
    public class MyWalletProductParamsDetail : IMyWalletProductParams
    {
        /// <summary>
        /// Leaves every string property null and every int property 0, so an object built here and
        /// filled with an object initializer has only the values the caller sets.
        /// </summary>
        public MyWalletProductParamsDetail()
        {
        }
        /// <summary>
        /// Mirrors the entity constructor field for field, so a round trip through both
        /// constructors keeps every title.
        /// </summary>
        public MyWalletProductParamsDetail(MyWalletProductParams data)
        {
            // data must not be null: this first read would throw a NullReferenceException before
            // any property is assigned. The assignments do not depend on each other, so their
            // order has no effect on the result.
            this.product_id = data.product_id;
            // Strings are assigned by reference, but string is immutable. Reassigning a text
            // property on the source entity later therefore leaves this detail's value unchanged.
            this.text_parametre_1 = data.text_parametre_1;
            this.text_parametre_2 = data.text_parametre_2;
            this.text_parametre_3 = data.text_parametre_3;
            this.text_parametre_4 = data.text_parametre_4;
            this.text_parametre_5 = data.text_parametre_5;
            this.text_parametre_6 = data.text_parametre_6;
            this.text_parametre_7 = data.text_parametre_7;
            this.text_parametre_8 = data.text_parametre_8;
            this.text_parametre_9 = data.text_parametre_9;
            this.text_parametre_10 = data.text_parametre_10;
            // int values are copied by value, so the detail and the entity can change these slots
            // independently after construction.
            this.int_parametre_1 = data.int_parametre_1;
            this.int_parametre_2 = data.int_parametre_2;
            this.int_parametre_3 = data.int_parametre_3;
            this.int_parametre_4 = data.int_parametre_4;
            this.int_parametre_5 = data.int_parametre_5;
            this.int_parametre_6 = data.int_parametre_6;
            this.int_parametre_7 = data.int_parametre_7;
            this.int_parametre_8 = data.int_parametre_8;
            this.int_parametre_9 = data.int_parametre_9;
            this.int_parametre_10 = data.int_parametre_10;
            // Master-list slots are plain ints passed through with no range or lookup check. A
            // value such as 0 arrives here exactly as stored on the entity.
            this.master_list_parametre_1 = data.master_list_parametre_1;
            this.master_list_parametre_2 = data.master_list_parametre_2;
            this.master_list_parametre_3 = data.master_list_parametre_3;
            this.master_list_parametre_4 = data.master_list_parametre_4;
            this.master_list_parametre_5 = data.master_list_parametre_5;
            this.master_list_parametre_6 = data.master_list_parametre_6;
            this.master_list_parametre_7 = data.master_list_parametre_7;
            this.master_list_parametre_8 = data.master_list_parametre_8;
            this.master_list_parametre_9 = data.master_list_parametre_9;
            this.master_list_parametre_10 = data.master_list_parametre_10;
            this.master_list_parametre_11 = data.master_list_parametre_11;
            this.master_list_parametre_12 = data.master_list_parametre_12;
            this.master_list_parametre_13 = data.master_list_parametre_13;
            this.master_list_parametre_14 = data.master_list_parametre_14;
            this.master_list_parametre_15 = data.master_list_parametre_15;
            this.master_list_parametre_16 = data.master_list_parametre_16;
            this.master_list_title_1 = data.master_list_title_1;
            this.master_list_title_2 = data.master_list_title_2;
            this.master_list_title_3 = data.master_list_title_3;
            this.master_list_title_4 = data.master_list_title_4;
            this.master_list_title_5 = data.master_list_title_5;
            this.master_list_title_6 = data.master_list_title_6;
            this.master_list_title_7 = data.master_list_title_7;
            this.master_list_title_8 = data.master_list_title_8;
            this.master_list_title_9 = data.master_list_title_9;
            this.master_list_title_10 = data.master_list_title_10;
            this.master_list_title_11 = data.master_list_title_11;
            this.master_list_title_12 = data.master_list_title_12;
            this.master_list_title_13 = data.master_list_title_13;
            this.master_list_title_14 = data.master_list_title_14;
            this.master_list_title_15 = data.master_list_title_15;
            this.master_list_title_16 = data.master_list_title_16;
            // DateTime is a value type, so a detail built with the empty constructor carries
            // DateTime.MinValue here until it is set.
            this.create_date = data.create_date;
            this.last_update = data.last_update;
            // The user fields are ints copied as they stand. Nothing here checks that they agree
            // with create_date or last_update.
            this.create_user = data.create_user;
            this.last_user = data.last_user;
            // company_id is copied like every other field, with no check against product_id.
            this.company_id = data.company_id;
        }
        /// <summary>
        /// Adding a slot means adding both a property below and its assignment in the copying
        /// constructor. A property with no assignment there keeps its default, null or 0, in every
        /// detail built from an entity.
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
        /// An int slot that was never set reads as 0, so within this class an unset slot cannot be
        /// told apart from one set to zero.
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
        /// Slots run from 1 to 16 here, unlike the 1 to 10 of the text and int groups. Each number
        /// n matches the title with the same n further down.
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
        /// Titles exist only to label the matching master_list_parametre slot; both constructors
        /// fill them.
        /// </summary>
        public string master_list_title_1 { get; set; }
        public string master_list_title_2 { get; set; }
        public string master_list_title_3 { get; set; }
        public string master_list_title_4 { get; set; }
        public string master_list_title_5 { get; set; }
        public string master_list_title_6 { get; set; }
        public string master_list_title_7 { get; set; }
        public string master_list_title_8 { get; set; }
        public string master_list_title_9 { get; set; }
        public string master_list_title_10 { get; set; }
        public string master_list_title_11 { get; set; }
        public string master_list_title_12 { get; set; }
        public string master_list_title_13 { get; set; }
        public string master_list_title_14 { get; set; }
        public string master_list_title_15 { get; set; }
        public string master_list_title_16 { get; set; }

        /// <summary>
        /// These are plain DateTime values with no time-zone conversion. Whatever kind and offset
        /// the source held pass through unchanged.
        /// </summary>
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        /// <summary>
        /// create_user and last_user are independent ints. Setting one does not update the other or
        /// either date.
        /// </summary>
        public int create_user { get; set; }
        public int last_user { get; set; }
        /// <summary>
        /// company_id defaults to 0 when the empty constructor is used and the caller does not set
        /// it.
        /// </summary>
        public int company_id { get; set; }
    }
}
