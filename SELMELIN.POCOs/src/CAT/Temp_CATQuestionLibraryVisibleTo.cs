/*
 * Records a library_id and cat_que_id pair with a label, audit fields and a deletion flag, keyed
 * by id. It can be built from its Detail counterpart, and State is excluded from AutoMapper
 * mapping.
 */
using System;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using BTInfra.Data;

namespace SELMELIN.POCOs.CAT
{
	public class Temp_CATQuestionLibraryVisibleTo : IObjectWithState
	{
		[Key]
		public int id { get; set; }
		public int library_id { get; set; }
		public string label { get; set; }
		public int cat_que_id { get; set; }
		public DateTime create_date { get; set; }
		public int create_user { get; set; }
		public DateTime last_update { get; set; }
		public int last_user { get; set; }
		public int company_id { get; set; }
		public bool is_deleted { get; set; }
		[IgnoreMap]
		public State State { get; set; }

		/// <summary>
		/// The detail type has no label, so label stays null after this conversion, and State is
		/// also left unset.
		/// </summary>
		public Temp_CATQuestionLibraryVisibleTo(Temp_CATQuestionLibraryVisibleToDetail data)
		{
			id = data.id;
			library_id = data.library_id;
			cat_que_id = data.cat_que_id;
			create_date = data.create_date;
			create_user = data.create_user;
			last_update = data.last_update;
			last_user = data.last_user;
			company_id = data.company_id;
			is_deleted = data.is_deleted;
		}

        public Temp_CATQuestionLibraryVisibleTo()
        {
        }

    }
}
