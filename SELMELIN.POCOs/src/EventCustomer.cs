/*
 * Plain data holder for one customer recorded at a store event, with the same columns
 * EventCustomerMap binds; it has no behaviour of its own.
 */
using System;
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs
{
	/// <summary>
	/// Event Customer
	/// </summary>
	public class EventCustomer
	{
		public int event_id { get; set; }
		public string employee_person_name { get; set; }
		public string customer_name { get; set; }
		public string customer_phone { get; set; }
		public string customer_code { get; set; }
		public DateTime create_datetime {get;set;}
		public DateTime last_update {get;set;}
		public int create_user {get;set;}
		public int last_user {get;set;}

	}
}
