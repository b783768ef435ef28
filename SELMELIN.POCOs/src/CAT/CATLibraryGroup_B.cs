/*
 * Holds two parallel shapes of the same library group record. LibraryGroup_B is the data-layer
 * object, with a [Key] id and a State property. CATLibraryGroup_BDetail is a flat carrier with the
 * same ten fields but no key attribute and no State. Each class has a constructor that copies all
 * ten fields from the other, so converting one way and back gives the same values.
 */
using System;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using BTInfra.Data;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;
using Binarytree.Data;

namespace SELMELIN.POCOs.CAT
{
	public class LibraryGroup_B : IObjectWithState
	{
        public LibraryGroup_B()
        {

        }

        /// <summary>
        /// Copies the fields one by one from the detail shape. A field added to either class must
        /// also be added here and in the reverse constructor, or it keeps its default after a
        /// conversion.
        /// </summary>
        public LibraryGroup_B(CATLibraryGroup_BDetail data)
        {
            id = data.id;
            title = data.title;
            type = data.type;
            titleoption = data.titleoption;
            create_date = data.create_date;
            create_user = data.create_user;
            last_update = data.last_update;
            last_user = data.last_user;
            company_id = data.company_id;
            is_deleted = data.is_deleted;

        }

        [Key]
        public int id { get; set; }

        public string title { get; set; }

        public DateTime create_date { get; set; }

        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        public bool is_deleted { get; set; }

        /// <summary>
        /// [IgnoreMap] excludes State from AutoMapper maps, and neither copy constructor sets it,
        /// so a freshly converted object has the default State.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public int type { get; set; }

        public int titleoption { get; set; }
    }

public class CATLibraryGroup_BDetail
{
    public CATLibraryGroup_BDetail()
    {

    }

    /// <summary>
    /// Reverse of the LibraryGroup_B copy constructor. State has no counterpart here, so it is
    /// dropped in this direction.
    /// </summary>
    public CATLibraryGroup_BDetail(LibraryGroup_B data)
    {
        id = data.id;
        title = data.title;
        type = data.type;
        titleoption = data.titleoption;
        create_date = data.create_date;
        create_user = data.create_user;
        last_update = data.last_update;
        last_user = data.last_user;
        company_id = data.company_id;
        is_deleted = data.is_deleted;

    }


    public int id { get; set; }

    public string title { get; set; }

    public int type { get; set; }

    public int titleoption { get; set; }

    public DateTime create_date { get; set; }

    public int create_user { get; set; }

    public DateTime last_update { get; set; }

    public int last_user { get; set; }

    public int company_id { get; set; }

    public bool is_deleted { get; set; }
}
}
