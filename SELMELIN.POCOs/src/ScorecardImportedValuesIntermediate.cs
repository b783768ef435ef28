/*
 * Pairs a Guid token with a time and a start flag; State carries both [Ignore] and AutoMapper's
 * [IgnoreMap].
 */
using System;
using AutoMapper;
using Binarytree.Data.Mapping;
using BTInfra.Data;
namespace SELMELIN.POCOs
{
	public class ScorecardImportedValuesIntermediate : IObjectWithState
    {
        public Guid token { get; set; }
        public DateTime time { get; set; }
        public bool flag_start { get; set; }

        #region IObjectWithState Members
        [Ignore]
		[IgnoreMap]
        public State State { get; set; }
        #endregion
    }
}
