/*
 * Finds the member named by a lambda such as x => x.Name by walking its expression tree. It steps
 * from the lambda to its body and unwraps Convert nodes, which appear when a value-type member is
 * boxed to object. It returns the member at the first member access, or null at any other node.
 */
using System.Linq.Expressions;
using System.Reflection;

namespace SELMELIN.POCOs.Knockout
{
    internal class KoMappingHelper
    {
        public static MemberInfo GetProperty(LambdaExpression lambda)
        {
            Expression expr = lambda;

            while (true)
            {
                switch (expr.NodeType)
                {
                    case ExpressionType.MemberAccess:
                        return ((MemberExpression)expr).Member;

                    case ExpressionType.Lambda:
                        expr = ((LambdaExpression)expr).Body;
                        break;

                    case ExpressionType.Convert:
                        expr = ((UnaryExpression)expr).Operand;
                        break;

                    default:
                        return null;
                }
            }
        }
    }
}
