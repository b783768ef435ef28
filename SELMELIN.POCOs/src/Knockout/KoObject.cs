/*
 * Builds the per-property mapping list for a model type T. Subclasses call Map with a property
 * lambda or PropertyInfo, or QueryMap with a column name and type, to add a KoPropertyMap they can
 * then configure fluently. AutoMap adds each public property of T that is not already listed.
 * Names in the list must be unique, so explicit maps must run before AutoMap, or adding them
 * afterwards throws. MappingHelper resolves the property behind a lambda.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace SELMELIN.POCOs.Knockout
{
    public class KoObject<T> : KoMAP<T> where T : class
    {
        public string ObjectName { get; set; }
        public string Extends { get; set; }
        public IList<IKoPropertyMap> Properties { get; private set; }

        public KoObject()
        {
            Properties = new List<IKoPropertyMap>();
            this.ObjectName = "";
        }

        /// <summary>
        /// For m =&gt; m.Id the helper returns the Id PropertyInfo; a lambda that does not end in a
        /// property access gives null here.
        /// </summary>
        protected KoPropertyMap Map(Expression<Func<T, Object>> expression)
        {
            return this.Map(MappingHelper.GetProperty(expression) as PropertyInfo);
        }

        protected KoPropertyMap Map(PropertyInfo propertyInfo)
        {
            var result = new KoPropertyMap(propertyInfo);

            // Checked before adding, so a duplicate throws ArgumentException and leaves Properties
            // unchanged.
            CheckDuplicateProperty(result);

            this.Properties.Add(result);

            return result;
        }

        protected KoPropertyMap QueryMap(string ColumnName, Type type)
        {
            var result = new KoPropertyMap(ColumnName, type);

            CheckDuplicateProperty(result);

            this.Properties.Add(result);

            return result;
        }

        private void CheckDuplicateProperty(KoPropertyMap result)
        {
            // String.Equals here is ordinal and case-sensitive, so names Id and ID both pass this
            // check.
            if (this.Properties.Any(p => p.Name.Equals(result.Name)))
            {
                throw new ArgumentException(String.Format("Duplicate mapping for property {0} detected.", result.Name));
            }
        }

        protected virtual void AutoMap()
        {
            this.AutoMap(null);
        }

        /// <summary>
        /// canMap, when given, decides per property whether it is added; null adds them all.
        /// </summary>
        protected virtual void AutoMap(Func<Type, PropertyInfo, bool> canMap)
        {
            try
            {
                var type = typeof(T);

                var properties = type.GetProperties();

                foreach (var prop in properties)
                {
                    // May already exist from manual mapping
                    if (!this.Properties.Any(p => p.Name.Equals(prop.Name, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        // The check above ignores case, so a QueryMap named id already in the list
                        // keeps AutoMap from adding a property Id.
                        if (canMap == null || canMap(type, prop))
                        {
                            this.Map(prop);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Public counterpart of the internal KoMappingHelper with the same lambda walk.
    /// </summary>
    public class MappingHelper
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
