/*
 * Holds the outcome of a condition-products import as public fields: result messages, a success
 * flag and the imported items, which stay null when not passed.
 */
using SELMELIN.POCOs;
using System.Collections.Generic;


namespace SELMELIN.Data
{
    public class ConditionProductsImport
    {
        public List<string> resultMessages;
        public bool succeeded;
        public List<ConditionItemDTO> items;

        /// <summary>
        /// Keeps a reference to the caller's list, so later changes to it show here.
        /// </summary>
        public ConditionProductsImport(List<string> resMsg, bool success, List<ConditionItemDTO> items = null)
        {
            resultMessages = resMsg;
            succeeded = success;

            this.items = items;
        }
        /// <summary>
        /// Wraps the single message in a new one-element list.
        /// </summary>
        public ConditionProductsImport(string resMsg, bool success, List<ConditionItemDTO> items = null)
        {
            resultMessages = new List<string>();
            resultMessages.Add(resMsg);
            succeeded = success;

            this.items = items;
        }
    }
}
