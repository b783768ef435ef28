using System;
using SELMELIN.Utilities.Reporting;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// A minimal id and code pair. It is marked Serializable so it can be passed across channels
    /// that need it.
    /// </summary>
    [Serializable]
    public class IdCodePair
    {
        /// <summary>
        /// Id of the company or entity being delivered.
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// Code (i.e. shortname) of the company or entity.
        /// </summary>
        public string code { get; set; }
    }

    /// <summary>
    /// A DTO meant to send status information across Service Channel
    /// </summary>
    public class GenericDTO : IDataTransferObject
    {
        /// <summary>
        /// The status is required at construction. req_status_msg and pagecode stay null unless
        /// they are set afterwards.
        /// </summary>
        public GenericDTO(DataTransferStatus status)
        {
            this.req_status = status;
        }

        /// <summary>
        /// Request return status
        /// </summary>
        public DataTransferStatus req_status
        {
            get;
            set;
        }

        /// <summary>
        /// Status message
        /// </summary>
        public string req_status_msg
        {
            get;
            set;
        }

        /// <summary>
        /// When passing to a frontend system, indicate which pagecode to focus on. Frontend System may decline to respect this value.
        /// </summary>
        public string pagecode 
        { 
            get; 
            set; 
        }
    }

    /// <summary>
    /// Internal counterpart with the same three members but no constructor, so req_status starts at
    /// its default value.
    /// </summary>
    internal class SelmelinBaseEntityDTO : IDataTransferObject
    {
        public DataTransferStatus req_status
        {
            get;
            set;
        }

        public string req_status_msg
        {
            get;
            set;
        }

        public string pagecode 
        {
            get;
            set;
        }
    }
}
