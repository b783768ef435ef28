/*
 * Pairs a Guid token with a time; State carries both [Ignore] and AutoMapper's [IgnoreMap].
 */
using System;
using AutoMapper;
using Binarytree.Data.Mapping;
using BTInfra.Data;
namespace SELMELIN.POCOs
{
	public class ScorecardImportedValuesPreImportStageFirstAnswer : IObjectWithState
    {
        public Guid token { get; set; }
        public DateTime time { get; set; }

        #region IObjectWithState Members
        [Ignore]
		[IgnoreMap]
        public State State { get; set; }
        #endregion
    }
}
