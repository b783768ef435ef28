/*
 * Base record type holding company ownership and create/update audit stamps, plus request and
 * validation state marked Ignore. UpSert fills in the audit fields on a dynamic object and then
 * passes it to the data context. It uses insert stamping when the object's primary key is 0. The
 * time-of-day fields go through TimeSpanObjectConverter when serialised to JSON.
 */
namespace SELMELIN.POCOs
{
    using Binarytree.Data.Mapping;
    using Helpers;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    [Serializable]
    public class SelmelinBaseEntity : IDataTransferObject
    {

        /// <summary>
        /// New instances start out valid with an empty results list, so validators can append to it
        /// without a null check.
        /// </summary>
        public SelmelinBaseEntity()
        {
            IsValid = true;
            ValidationResults = new List<CustomValidationResult>();
        }

        public int create_user { get; set; }

        public DateTime create_date { get; set; }

        [JsonConverter(typeof(TimeSpanObjectConverter))]
        public TimeSpan create_time { get; set; }

        public int last_user { get; set; }

        public DateTime last_update { get; set; }

        [JsonConverter(typeof(TimeSpanObjectConverter))]
        public TimeSpan last_time { get; set; }

        public int company_id { get; set; }

        [Ignore]
        public bool IsValid { get; set; }

        [Ignore]
        public List<CustomValidationResult> ValidationResults { get; set; }



        public static dynamic UpSert<T>(Binarytree.Data.SQLExecute DataContext, int person_id, int company_id, dynamic Data, Binarytree.Data.Extenders.QueryExtender QueryExtender = null)
        {
            // Takes the first property of T that carries PrimaryKeyAttribute, then reads the
            // property of the same name from Data's runtime type.
            PropertyInfo pk = typeof(T).GetProperties().FirstOrDefault(p => p.GetCustomAttribute(typeof(Helpers.PrimaryKeyAttribute)) != null);
            dynamic Old = Data.GetType().GetProperty(pk.Name).GetValue(Data, null);
            DateTime now = DateTime.Now;
            // A key of 0 means a new row. At 14:30, all six audit fields get now or 14:30:00, and
            // company_id is set. With key 42, only the last_* fields change, and the creation
            // stamps and company_id are kept.
            if (Old == 0)
            {
                Data.create_user = person_id;
                Data.last_user = person_id;
                Data.create_date = now;
                Data.last_update = now;
                Data.create_time = now.TimeOfDay;
                Data.last_time = now.TimeOfDay;
                Data.company_id = company_id;
            }
            else
            {
                Data.last_user = person_id;
                Data.last_update = now;
                Data.last_time = now.TimeOfDay;
            }
            // Returns whatever DataContext.UpSert yields for the stamped object, passing the
            // optional QueryExtender through unchanged.
            return DataContext.UpSert<T>(Data, QueryExtender);
        }

        [Ignore]
        public DataTransferStatus req_status { get; set; }

        [Ignore]
        public string req_status_msg { get; set; }

        [Ignore]
        public string pagecode { get; set; }

        }
}
