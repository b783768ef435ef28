/*
 * Bundles a running request's main record, its quote offer and its item list, each of which starts
 * null.
 */
using System.Collections.Generic;

namespace SELMELIN.Data
{
    public class RunningRequestInfo
    {
        /// <summary>
        /// The backing fields are public, so code can read or replace them directly as well as
        /// through the properties, which add no logic of their own.
        /// </summary>
        public RunningRequestMain _runningRequest;
		public QuoteOffer _quoteOffer;
		public List<RunningRequestItem> _runningRequestItems;

      
        public RunningRequestMain runningRequest
        {
            get
            {
                return this._runningRequest;
            }
            set
            {
                this._runningRequest = value;
            }
        }
        public QuoteOffer quoteOffer
        {
            get
            {
                return this._quoteOffer;
            }
            set
            {
                this._quoteOffer = value;
            }
        }
        public List<RunningRequestItem> runningRequestItems
        {
            get
            {
                return this._runningRequestItems;
            }
            set
            {
                this._runningRequestItems = value;
            }
        }

    }
}
