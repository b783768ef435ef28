/*
 * Queries and updates company data through the shared db context: it lists a company's people,
 * finds the company a user belongs to, saves a new address under the logged-in user's company, and
 * looks up translated country and state names for autocomplete. The user list is returned as an
 * unexecuted query, so it runs only when enumerated. The autocomplete lists are loaded into memory
 * before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SELMELIN.Data.EntityModels;
using SELMELIN.POCOs;

namespace SELMELIN.Data
{
	public partial class CompanyManager
	{
		/// <summary>
		/// Each enumeration of the result runs the query again. The description is the first and
		/// last name joined by a space.
		/// </summary>
		public IEnumerable<Generic_ListItem> getAllCompanyUsersList(int companyID)
		{
			var db_resultset = from o in db.company
			                   join x in db.company_people on o.company_id equals x.company_id
			                   join y in db.person on x.person_id equals y.person_id
			                   where companyID == o.company_id
			                   select new Generic_ListItem()
			                   {
				                   id = y.person_id,
				                   description = y.first_name + " " + y.last_name,
				                   code = y.username
			                   };

			return db_resultset;
		}

		public int GetUserCompanyID(string username)
		{
			var personMgr = new PersonManager(db);
			var personID = personMgr.GetIDfromUsername(username);

			// If the person is in several companies, the one with the earliest create date, then
			// time, wins. If none is found, the method returns 0.
			var Result = (from o in db.company
				      join p in db.company_people on o.company_id equals p.company_id
				      where p.person_id == personID
				      orderby o.create_date, o.create_time
				      select o).FirstOrDefault();

			if(Result != null)
				return Result.company_id;
			else
				return 0;
		}

		public company_addresses AddCompanyAddress(company_addresses addr, LoginInfo loginUser)
		{
			try
			{
				// Null text fields become empty strings before saving.
				if (addr.address == null) addr.address = "";
				if (addr.description == null) addr.description = "";
				if (addr.postcode == null) addr.postcode = "";

				// Any company_id the caller set is overwritten with the login user's company.
				addr.company_id = loginUser.company;

				db.company_addresses.Add(addr);
				db.SaveChanges();

				return addr;
			}
			catch(Exception ex)
			{
				// On any failure the error is logged and null is returned, so callers must check
				// for null.
				ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddCompanyAddress", "");
				return null;
			}
			
		}

		public List<Generic_ListItem> GetAddressCountriesAutocomplete(string searchTerm, string language)
		{
			// Matches a case-insensitive prefix of the translated name. For example, "ger" finds
			// "Germany" whether language is "EN" or "en".
			var db_resultset = from o in db.sys_country
					   join t in db.sys_country_translation on o.country_id equals t.country_id
					   where t.country_name.ToLower().StartsWith(searchTerm.ToLower())
					   && t.language.ToLower() == language.ToLower()
					   select new Generic_ListItem
					   {
						   id = o.country_id,
						   description = t.country_name
					   };

			return db_resultset.ToList().ToList();
		}

		public List<Generic_ListItem> GetAddressStatesAutocomplete(string searchTerm, int countryID, string language)
		{
			// Uses the same matching as countries, limited to states in countryID.
			var db_resultset = from o in db.sys_state
					   join t in db.sys_state_translation on o.state_id equals t.state_id
					   where t.state_name.ToLower().StartsWith(searchTerm.ToLower())
					   && o.country_id == countryID
					   && t.language.ToLower() == language.ToLower()
					   select new Generic_ListItem
					   {
						   id = o.state_id,
						   description = t.state_name
					   };

			var tmp = db_resultset.ToList();

			return tmp.ToList();
		}

	}
}
