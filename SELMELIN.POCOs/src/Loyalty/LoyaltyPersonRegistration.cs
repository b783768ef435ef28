/*
 * Registration record for a person in the loyalty scheme: identity, names, company, creation time,
 * a numeric status with its description, and a process result text. Two members stay out of
 * AutoMapper mappings, the LoyaltyPersonRegistrationStatus value and the IObjectWithState State. A
 * mapping therefore fills status but leaves statusEnums for the caller.
 */
using AutoMapper;
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs.Loyalty
{                                                                                                                   
    public class LoyaltyPersonRegistration : IObjectWithState
    {
        //id
        public int record_id { get; set; }
        public string loyalty_id { get; set; }
        public string username { get; set; }
        public string last_name { get; set; }
        public string first_name { get; set; }
        public int company_id { get; set; }
        public DateTime create_date { get; set; }
        public int status { get; set; }
        public string status_descr { get; set; }
        public string proccess_result { get; set; }
        [IgnoreMap]
        public LoyaltyPersonRegistrationStatus statusEnums { get; set; }

        #region IObjectWithState
        [IgnoreMap]
        public State State { get; set; }
        #endregion
    }
    
}
