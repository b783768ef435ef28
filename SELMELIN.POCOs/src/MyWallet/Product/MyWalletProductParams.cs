/*
 * Holds the custom-field values of one product in fixed, numbered slots, in two mirrored shapes.
 * MyWalletProductParams is the stored entity and carries a BTInfra State for change tracking.
 * MyWalletProductParamsDetail is the query-result shape and has no State. Each class has a
 * constructor that takes the other and copies every slot, title and audit column one by one, so a
 * detail read from a query can become an entity to save, and back again; State is never part of
 * either copy. MyWalletProductParamsResult wraps one detail, and MyWalletProductParamDTO carries a
 * single field as a label and value pair.
 */
using System;
using System.ComponentModel.DataAnnotations;
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet.Product {

	/// <summary>
	/// Custom field values for one product. There are fixed slots: 10 text, 10 integer and 16
	/// master-list values, each master-list slot with a title. A setting's param_column names which
	/// slot a field uses. There is no Key attribute; product_id identifies the row.
	/// </summary>
	public class MyWalletProductParams : IObjectWithState, IMyWalletProductParams
	{
		/// <summary>
		/// Both copying constructors set this value first, and it stays 0 on an instance built with
		/// the empty constructor.
		/// </summary>
		public int product_id { get; set; }
		/// <summary>
		/// Slots are numbered from 1. Adding a slot means adding it here, in
		/// MyWalletProductParamsDetail, and in both copying constructors.
		/// </summary>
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
		/// There are ten text slots in all, text_parametre_1 to text_parametre_10. A slot that is
		/// never assigned stays null, and both copying constructors carry that null across
		/// unchanged.
		/// </summary>
		public string text_parametre_10 { get; set; }
		/// <summary>
		/// Integer slots are not nullable, so an unset slot reads as 0 and cannot be told apart
		/// from a stored 0.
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
		/// <summary>
		/// The integer group also stops at 10, so a name such as int_parametre_11 matches no
		/// property in this class.
		/// </summary>
		public int int_parametre_10 { get; set; }
		/// <summary>
		/// A master-list slot holds an integer list value. The title with the same number holds its
		/// text.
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
		/// <summary>
		/// The master-list group runs to 16, six more than the text and integer groups, so slot
		/// numbers 11 to 16 exist only here and in the titles below.
		/// </summary>
		public int master_list_parametre_16 { get; set; }

		/// <summary>
		/// The title slots are copied by the constructors just like the values, so titles read from
		/// a query are written back on save.
		/// </summary>
		public string master_list_title_1  { get; set; }
		public string master_list_title_2  { get; set; }
		public string master_list_title_3  { get; set; }
		public string master_list_title_4  { get; set; }
		public string master_list_title_5  { get; set; }
		public string master_list_title_6  { get; set; }
		public string master_list_title_7  { get; set; }
		public string master_list_title_8  { get; set; }
		public string master_list_title_9  { get; set; }
		public string master_list_title_10 { get; set; }
		public string master_list_title_11 { get; set; }
		public string master_list_title_12 { get; set; }
		public string master_list_title_13 { get; set; }
		public string master_list_title_14 { get; set; }
		public string master_list_title_15 { get; set; }
		/// <summary>
		/// There are sixteen titles, one for each master-list value. A title left null stays null
		/// through both copies, whatever its value slot holds.
		/// </summary>
		public string master_list_title_16 { get; set; }

		/// <summary>
		/// The audit dates are non-nullable DateTime, so an instance built with the empty
		/// constructor holds DateTime.MinValue in both until they are set.
		/// </summary>
		public DateTime create_date { get; set; }
		public DateTime last_update { get; set; }
		public int create_user { get; set; }
		public int last_user { get; set; }
		/// <summary>
		/// company_id belongs to IMyWalletProductParams along with product_id and the four audit
		/// columns, so code that works through the interface sees only these six members and none
		/// of the slots.
		/// </summary>
		public int company_id { get; set; }

		/// <summary>
		/// IgnoreMap tells AutoMapper to skip State, so a mapped destination keeps its own tracking
		/// state instead of taking the source's.
		/// </summary>
		[IgnoreMap]
		public State State { get; set; }

		/// <summary>
		/// Leaves every member at its default: null strings, zero integers, DateTime.MinValue dates
		/// and the default State.
		/// </summary>
		public MyWalletProductParams() { }

		/// <summary>
		/// Copies every slot from the query result. The throw on a null argument is the reason
		/// MyWalletProduct depends on the detail's non-null default.
		/// </summary>
		public MyWalletProductParams(MyWalletProductParamsDetail data)
		{
			// Each assignment stands alone, so their order has no effect on the result. What
			// matters is that the list covers every property, because a slot left out here would
			// silently keep its default.
			product_id = data.product_id;
			// Text slots copy the string reference, and strings are immutable, so changing a slot
			// later on either object replaces that object's reference and leaves the other
			// object's value as it was.
			text_parametre_1 = data.text_parametre_1;
			text_parametre_2 = data.text_parametre_2;
			text_parametre_3 = data.text_parametre_3;
			text_parametre_4 = data.text_parametre_4;
			text_parametre_5 = data.text_parametre_5;
			text_parametre_6 = data.text_parametre_6;
			text_parametre_7 = data.text_parametre_7;
			text_parametre_8 = data.text_parametre_8;
			text_parametre_9 = data.text_parametre_9;
			text_parametre_10 = data.text_parametre_10;
			// Integer slots copy by value: a 0 in the detail arrives as 0, whether it was stored
			// or never set.
			int_parametre_1 = data.int_parametre_1;
			int_parametre_2 = data.int_parametre_2;
			int_parametre_3 = data.int_parametre_3;
			int_parametre_4 = data.int_parametre_4;
			int_parametre_5 = data.int_parametre_5;
			int_parametre_6 = data.int_parametre_6;
			int_parametre_7 = data.int_parametre_7;
			int_parametre_8 = data.int_parametre_8;
			int_parametre_9 = data.int_parametre_9;
			int_parametre_10 = data.int_parametre_10;
			// Only the master-list values are copied here; their titles follow after the audit
			// columns, so a new master-list slot needs an assignment in both places.
			master_list_parametre_1 = data.master_list_parametre_1;
			master_list_parametre_2 = data.master_list_parametre_2;
			master_list_parametre_3 = data.master_list_parametre_3;
			master_list_parametre_4 = data.master_list_parametre_4;
			master_list_parametre_5 = data.master_list_parametre_5;
			master_list_parametre_6 = data.master_list_parametre_6;
			master_list_parametre_7 = data.master_list_parametre_7;
			master_list_parametre_8 = data.master_list_parametre_8;
			master_list_parametre_9 = data.master_list_parametre_9;
			master_list_parametre_10 = data.master_list_parametre_10;
			master_list_parametre_11 = data.master_list_parametre_11;
			master_list_parametre_12 = data.master_list_parametre_12;
			master_list_parametre_13 = data.master_list_parametre_13;
			master_list_parametre_14 = data.master_list_parametre_14;
			master_list_parametre_15 = data.master_list_parametre_15;
			master_list_parametre_16 = data.master_list_parametre_16;
			// Audit columns pass through unchanged. An entity built from a query result keeps that
			// result's create and last-update dates and users until the caller overwrites them.
			create_date = data.create_date;
			last_update = data.last_update;
			create_user = data.create_user;
			last_user = data.last_user;
			company_id = data.company_id;
			// Titles are copied last, out of declaration order. This does not change the result,
			// but the list must be checked against the declarations whenever a title is added.
			master_list_title_1 = data.master_list_title_1;
			master_list_title_2 = data.master_list_title_2;
			master_list_title_3 = data.master_list_title_3;
			master_list_title_4 = data.master_list_title_4;
			master_list_title_5 = data.master_list_title_5;
			master_list_title_6 = data.master_list_title_6;
			master_list_title_7 = data.master_list_title_7;
			master_list_title_8 = data.master_list_title_8;
			master_list_title_9 = data.master_list_title_9;
			master_list_title_10 = data.master_list_title_10;
			master_list_title_11 = data.master_list_title_11;
			master_list_title_12 = data.master_list_title_12;
			master_list_title_13 = data.master_list_title_13;
			master_list_title_14 = data.master_list_title_14;
			master_list_title_15 = data.master_list_title_15;
			// State is not assigned anywhere in this constructor, so the new entity starts with
			// State's default value and takes no tracking state from the detail.
			master_list_title_16 = data.master_list_title_16;
		}
	}

	//Esta clase solo es el resultado al consultar el modelo por ser join con tantas tablas
	public class MyWalletProductParamsDetail : IMyWalletProductParams
	{
		/// <summary>
		/// It mirrors MyWalletProductParams slot for slot, so the two constructors can copy across
		/// without any mapping.
		/// </summary>
		public int product_id { get; set; }		
		/// <summary>
		/// The detail has no State and does not implement IObjectWithState, so it carries no
		/// change-tracking status of its own.
		/// </summary>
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
		/// These are the same ten non-nullable integer slots as the entity's, so copying into the
		/// entity never has to deal with a null integer.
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
		/// The slot count must match the entity's. A slot added to only one of the two classes
		/// still compiles, but it is never carried across by either copy.
		/// </summary>
		public int master_list_parametre_16 { get; set; }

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

		public DateTime create_date { get; set; }
		public DateTime last_update { get; set; }
		public int create_user { get; set; }
		public int last_user { get; set; }
		/// <summary>
		/// These columns repeat the members of IMyWalletProductParams, which the detail also
		/// implements, so code written against the interface accepts either shape.
		/// </summary>
		public int company_id { get; set; }

		/// <summary>
		/// Leaves every member at its default, the same defaults as the entity's empty constructor.
		/// </summary>
		public MyWalletProductParamsDetail() { }
		/// <summary>
		/// The reverse copy, used to turn a stored parameter block into its query-result form.
		/// </summary>
		public MyWalletProductParamsDetail(MyWalletProductParams data)
		{
			// Runs the same assignments as the entity's constructor with source and target
			// swapped. The entity's State has no counterpart here, so it is dropped.
			product_id = data.product_id;
			text_parametre_1 = data.text_parametre_1;
			text_parametre_2 = data.text_parametre_2;
			text_parametre_3 = data.text_parametre_3;
			text_parametre_4 = data.text_parametre_4;
			text_parametre_5 = data.text_parametre_5;
			text_parametre_6 = data.text_parametre_6;
			text_parametre_7 = data.text_parametre_7;
			text_parametre_8 = data.text_parametre_8;
			text_parametre_9 = data.text_parametre_9;
			text_parametre_10 = data.text_parametre_10;
			int_parametre_1 = data.int_parametre_1;
			int_parametre_2 = data.int_parametre_2;
			int_parametre_3 = data.int_parametre_3;
			int_parametre_4 = data.int_parametre_4;
			int_parametre_5 = data.int_parametre_5;
			int_parametre_6 = data.int_parametre_6;
			int_parametre_7 = data.int_parametre_7;
			int_parametre_8 = data.int_parametre_8;
			int_parametre_9 = data.int_parametre_9;
			int_parametre_10 = data.int_parametre_10;
			// Master-list values come before the audit columns and the titles after them, the same
			// order as the other direction, so the two lists can be compared line by line.
			master_list_parametre_1 = data.master_list_parametre_1;
			master_list_parametre_2 = data.master_list_parametre_2;
			master_list_parametre_3 = data.master_list_parametre_3;
			master_list_parametre_4 = data.master_list_parametre_4;
			master_list_parametre_5 = data.master_list_parametre_5;
			master_list_parametre_6 = data.master_list_parametre_6;
			master_list_parametre_7 = data.master_list_parametre_7;
			master_list_parametre_8 = data.master_list_parametre_8;
			master_list_parametre_9 = data.master_list_parametre_9;
			master_list_parametre_10 = data.master_list_parametre_10;
			master_list_parametre_11 = data.master_list_parametre_11;
			master_list_parametre_12 = data.master_list_parametre_12;
			master_list_parametre_13 = data.master_list_parametre_13;
			master_list_parametre_14 = data.master_list_parametre_14;
			master_list_parametre_15 = data.master_list_parametre_15;
			master_list_parametre_16 = data.master_list_parametre_16;
			// Dates and users pass through unchanged; nothing here stamps a new last_update.
			create_date = data.create_date;
			last_update = data.last_update;
			create_user = data.create_user;
			last_user = data.last_user;
			company_id = data.company_id;
			master_list_title_1 = data.master_list_title_1;
			master_list_title_2 = data.master_list_title_2;
			master_list_title_3 = data.master_list_title_3;
			master_list_title_4 = data.master_list_title_4;
			master_list_title_5 = data.master_list_title_5;
			master_list_title_6 = data.master_list_title_6;
			master_list_title_7 = data.master_list_title_7;
			master_list_title_8 = data.master_list_title_8;
			master_list_title_9 = data.master_list_title_9;
			master_list_title_10 = data.master_list_title_10;
			master_list_title_11 = data.master_list_title_11;
			master_list_title_12 = data.master_list_title_12;
			master_list_title_13 = data.master_list_title_13;
			master_list_title_14 = data.master_list_title_14;
			master_list_title_15 = data.master_list_title_15;
			// This is the last assignment. A null argument fails earlier, at the first read of
			// data, before any member has been set.
			master_list_title_16 = data.master_list_title_16;
		}

	}

	////Clase para el manejo del result de la BD
	public class MyWalletProductParamsResult
	{
		/// <summary>
		/// Wrapper for the database result. The block is null until it is assigned.
		/// </summary>
		public MyWalletProductParamsDetail MyWalletProductParams { get; set; }

		//constructor vacio
		public MyWalletProductParamsResult() { }
	}


	/// <summary>
	/// One custom field as a label and value pair, both held as text whatever the slot type.
	/// </summary>
	public class MyWalletProductParamDTO : IMyWalletProductParamDTO
	{
		/// <summary>
		/// The DTO holds no slot number or setting id, so the label is the only thing that says
		/// which field a value belongs to.
		/// </summary>
		public string label { get; set; }
		/// <summary>
		/// A null value and an empty string remain different here, because nothing in this class
		/// turns one into the other.
		/// </summary>
		public string value { get; set; }

		//constructor vacio necesario para el http post
		public MyWalletProductParamDTO() { }
	}
}
