/*
 * A plain copy of a library-group row. The parameterless constructor leaves every field at its
 * default, and the other constructor copies all ten fields one to one from a LibraryGroup_A.
 */
using System;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs.CAT
{
    public class CATLibraryGroup_ADetail
    {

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

        public CATLibraryGroup_ADetail() { }

        /// <summary>
        /// Copies field by field with no conversion, so a null data argument throws
        /// NullReferenceException at the first read.
        /// </summary>
        public CATLibraryGroup_ADetail(LibraryGroup_A data)
        {
            this.id = data.id;
            this.title = data.title;
            this.type = data.type;
            this.titleoption = data.titleoption;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;

        }

    }
}
