/*
 * Turns any object into a dictionary from property name to value, using reflection. With the
 * default flags only public instance properties declared on the object's own type are read, so
 * inherited ones are skipped.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SELMELIN.POCOs
{
    public static class ObjectExtensions
    {
        public static IDictionary<string, object> AsDictionary(this object source, BindingFlags bindingAttr = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance)
        {
            return source.GetType().GetProperties(bindingAttr).ToDictionary
            (
                propInfo => propInfo.Name,
                propInfo => propInfo.GetValue(source, null)
            );
        }
    }
}
