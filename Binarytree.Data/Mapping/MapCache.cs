/*
 * Resolves and caches the IEntityMap for each object type, which the filter and select code use to
 * find columns, keys and the table name. The first request for a type searches the type's own
 * assembly, then every other non-dynamic loaded assembly, for a concrete EntityMap subclass with a
 * parameterless constructor. Failing that, it builds a plain EntityMap and lets AutoMap fill it.
 * Named then supplies a missing table name. Values converts request text and database values to a
 * property's type, and tells default values apart.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Binarytree.Data.Mapping
{
    /// <summary>
    /// Finds the EntityMap of an object type among the loaded assemblies (the type's own first);
    /// a type without one gets an AutoMap. A map without EntityName takes the table from
    /// [Table], else from the type's name.
    /// </summary>
    internal static class MapCache
    {
        /// <summary>
        /// Keyed by object type; each map is built once and then shared by every caller.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, IEntityMap> maps = new ConcurrentDictionary<Type, IEntityMap>();

        public static IEntityMap Get(Type type)
        {
            // GetOrAdd may run this factory more than once when two threads ask for the same new
            // type, but only one map is stored and both callers get it.
            return maps.GetOrAdd(type, t =>
            {
                Type mapBase = typeof(EntityMap<>).MakeGenericType(t);
                foreach (Assembly assembly in new[] { t.Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies().Where(a => a != t.Assembly && !a.IsDynamic)))
                {
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException ex)
                    {
                        // An assembly that cannot load all its types still offers the ones that
                        // did load, so the search goes on.
                        types = ex.Types.Where(x => x != null).ToArray();
                    }
                    // The first match wins; abstract and open generic types are skipped because
                    // they cannot be created here.
                    Type found = types.FirstOrDefault(x => !x.IsAbstract && !x.ContainsGenericParameters && mapBase.IsAssignableFrom(x) && x.GetConstructor(Type.EmptyTypes) != null);
                    if (found != null)
                        return Named((IEntityMap)Activator.CreateInstance(found), t);
                }
                IEntityMap map = (IEntityMap)Activator.CreateInstance(mapBase);
                // AutoMap is called through reflection because the map type is only known at run
                // time.
                mapBase.GetMethod("AutoMap").Invoke(map, null);
                return Named(map, t);
            });
        }

        private static IEntityMap Named(IEntityMap map, Type type)
        {
            if (string.IsNullOrEmpty(map.EntityName))
            {
                var table = (TableAttribute)Attribute.GetCustomAttribute(type, typeof(TableAttribute));
                // A [Table] with schema sales and name orders gives sales.orders; without a schema
                // it gives orders; without the attribute it gives the type's name.
                string name = table == null ? type.Name : (string.IsNullOrEmpty(table.Schema) ? "" : table.Schema + ".") + table.Name;
                map.GetType().GetProperty("EntityName").SetValue(map, name);
            }
            return map;
        }
    }

    /// <summary>
    /// Turns database and request values into property values.
    /// </summary>
    internal static class Values
    {
        /// <summary>
        /// Null and DBNull become null, and a value already of the target type passes through; "5"
        /// for an int? property is changed to 5 with the invariant culture.
        /// </summary>
        public static object ToType(object value, Type type)
        {
            if (value == null || value is DBNull)
                return null;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsInstanceOfType(value))
                return value;
            // Enum names parse without regard to case; numbers become the member with that value.
            if (target.IsEnum)
                return value is string name ? Enum.Parse(target, name, true) : Enum.ToObject(target, System.Convert.ChangeType(value, Enum.GetUnderlyingType(target)));
            if (target == typeof(string))
                return System.Convert.ToString(value, CultureInfo.InvariantCulture);
            // Only "1" or any casing of "true" counts as true; any other text, such as "yes",
            // gives false.
            if (target == typeof(bool) && value is string flag)
                return flag == "1" || flag.Equals("true", StringComparison.OrdinalIgnoreCase);
            if (target == typeof(Guid))
                return Guid.Parse(value.ToString());
            if (target == typeof(TimeSpan))
                return value is DateTime time ? time.TimeOfDay : TimeSpan.Parse(value.ToString(), CultureInfo.InvariantCulture);
            if (target == typeof(DateTimeOffset))
                return value is DateTime date ? new DateTimeOffset(date) : DateTimeOffset.Parse(value.ToString(), CultureInfo.InvariantCulture);
            // The callers write filter dates day first (dd/MM/yyyy), whatever the culture.
            if (value is string text && target == typeof(DateTime))
                return DateTime.TryParseExact(text, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime day) ? day : DateTime.Parse(text, CultureInfo.CurrentCulture);
            return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        public static bool IsDefault(object value)
        {
            if (value == null)
                return true;
            if (value is string text)
                return text.Length == 0;
            // A value type counts as default when it equals its zero value, such as 0 or false;
            // any other reference type counts as set.
            return value.GetType().IsValueType && value.Equals(Activator.CreateInstance(value.GetType()));
        }
    }
}
