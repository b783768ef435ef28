/*
 * Groups the business-type list, the industry list and the company entries into one object. All
 * three lists start empty, so callers can Add to them or enumerate them without a null check,
 * until a setter assigns null.
 */
using System;
using System.Collections.Generic;

namespace SELMELIN.Data.Mobile.Objects
{
    [Serializable()]
    public class CompaniesInfo
    {
        public CompaniesInfo()
        {
            ID = 0;
            BusinessTypes = new List<CompanyBusinessType>();
            Industries = new List<Industry>();
            Companies = new List<CompanyVM>();
        }

        public int ID { get; set; }
        public List<CompanyBusinessType> BusinessTypes { get; set; }
        public List<Industry> Industries { get; set; }
        public List<CompanyVM> Companies { get; set; }
    }
}
