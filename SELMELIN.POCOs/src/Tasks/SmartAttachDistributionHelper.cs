/*
 * Pairs an action material id with a target, given as an Enums.TargetType kind and a string code.
 */
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using BTInfra.Data;

namespace SELMELIN.POCOs.Tasks
{
    public class SmartAttachDistributionHelper
    {
        public int actionMaterialID { get; set; }
        public Enums.TargetType targetType { get; set; }
        public string targetCode { get; set; }

    }
}
