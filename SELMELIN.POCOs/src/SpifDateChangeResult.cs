/*
 * Returns the outcome of a date change as public fields: a response flag, an optional data object
 * and a list of error messages.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs
{
    public class SpifDateChangeResult
    {
        public bool response;
        public object dataObject;
        public List<string> error_message = new List<string>();

        /// <summary>
        /// A new result starts as not successful, with no data and an empty error list, so messages
        /// can be added straight away.
        /// </summary>
        public SpifDateChangeResult()
        {
            this.response = false;
            this.error_message = new List<string>();
            this.dataObject = null;
        }
    }
}
