/*
 * Holds one parameter block with the same slot layout as the MyWalletProductParams of the Product
 * namespace: ten text slots, ten integer slots, sixteen master-list values with sixteen titles,
 * product_id, company_id and four audit columns. Its only behaviour is the constructor that takes
 * a detail object and copies each of these members one by one, leaving State alone. The empty
 * constructor leaves everything at its defaults, for callers that fill the members themselves.
 */
using System;
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet.Product.ProductVersion
{
    /// <summary>
    /// Stored entity for a product's parameter set. The State property carries the BTInfra
    /// change-tracking state and is never copied from a detail object.
    /// </summary>
    public class MyWalletProductParams : IObjectWithState, IMyWalletProductParams
    {
        /// <summary>
        /// Every string starts null, every int 0, both dates DateTime.MinValue, and State at its
        /// default.
        /// </summary>
        public MyWalletProductParams()
        {
        }
        /// <summary>
        /// Copies every stored column from the detail view, the sixteen master_list_title values
        /// included. State keeps its default.
        /// </summary>
        public MyWalletProductParams(MyWalletProductParamsDetail data)
        {
            // The product id is the only identifying field, so one parameter row belongs to one
            // product.
            this.product_id = data.product_id;
            // Text slots copy the string reference. Strings are immutable, so a later change on
            // either object never shows in the other.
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
            // Integer slots copy by value, and because they are not nullable there is no null case
            // to handle here.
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
            // Master list parameters are plain ints. A value of zero cannot be told apart from an
            // unset one, since int defaults to zero.
            this.master_list_parametre_1 = data.master_list_parametre_1;
            // The sixteen master-list values copy as plain ints one after another; a slot left out
            // of this list would silently keep 0 in the new entity.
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
            // Here the titles follow the values directly, while the Product namespace's
            // constructor copies them after the audit columns. The order changes nothing, but a
            // side-by-side check of the two constructors must allow for it.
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
            // Titles copy by reference like the text slots, so a null title stays null.
            this.master_list_title_16 = data.master_list_title_16;
            // Audit fields are copied unchanged, so the caller must set last_update and last_user
            // before saving.
            this.create_date = data.create_date;
            // Dates are value types, so once copied the entity's dates no longer depend on the
            // detail's.
            this.last_update = data.last_update;
            this.create_user = data.create_user;
            this.last_user = data.last_user;
            // A null argument throws at the first read of data.product_id, before any member is
            // set, so this constructor never returns a half-copied entity.
            this.company_id = data.company_id;
        }
        /// <summary>
        /// The properties are declared after the constructor. C# allows this, and their position
        /// has no effect on the copy or on mapping.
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
        /// <summary>
        /// This is the tenth and last text slot; there is no text_parametre_11 in this class.
        /// </summary>
        public string text_parametre_10 { get; set; }
        public int int_parametre_1 { get; set; }
        public int int_parametre_2 { get; set; }
        public int int_parametre_3 { get; set; }
        public int int_parametre_4 { get; set; }
        public int int_parametre_5 { get; set; }
        public int int_parametre_6 { get; set; }
        public int int_parametre_7 { get; set; }
        public int int_parametre_8 { get; set; }
        public int int_parametre_9 { get; set; }
        /// <summary>
        /// This is the tenth and last integer slot, the same count as the text group.
        /// </summary>
        public int int_parametre_10 { get; set; }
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
        /// <summary>
        /// The master-list group goes to 16, so slots 11 to 16 have no text or integer counterpart.
        /// </summary>
        public int master_list_parametre_16 { get; set; }
        /// <summary>
        /// The titles label the matching master_list_parametre slots; both copy constructors
        /// assign them.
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
        /// <summary>
        /// This is the last of the sixteen titles. A title and its value are separate properties,
        /// so setting one leaves the other untouched.
        /// </summary>
        public string master_list_title_16 { get; set; }

        /// <summary>
        /// Both dates are non-nullable, so an entity built with the empty constructor carries
        /// DateTime.MinValue until they are set.
        /// </summary>
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        /// <summary>
        /// company_id, like product_id and the audit columns, is one of the six members that
        /// IMyWalletProductParams requires.
        /// </summary>
        public int company_id { get; set; }
        /// <summary>
        /// IgnoreMap keeps AutoMapper from overwriting the tracking state when mapping from a
        /// detail or DTO.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }
    }
}
