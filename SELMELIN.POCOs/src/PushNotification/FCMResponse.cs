/*
 * The target for a push-send response: a multicast id, success and failure counts, a canonical id
 * count and per-message results, where FCMResult keeps only message_id.
 */
using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs.PushNotification
{
    public class FCMResponse
    {
        public Int64 multicast_id { get; set; }
        public int success { get; set; }
        public int failure { get; set; }
        public int canonical_ids { get; set; }
        public List<FCMResult> results { get; set; }
    }

    public class FCMResult
    {
        public string message_id { get; set; }
       
    }
}
