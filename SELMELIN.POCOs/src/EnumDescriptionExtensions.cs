/*
 * Lets any enum value call Enums.GetEnumDescription as an extension method.
 */
using System;

namespace SELMELIN.POCOs
{
    public static class EnumDescriptionExtensions
    {
        public static string GetEnumDescription(this Enum value)
        {
            return Enums.GetEnumDescription(value);
        }
    }
}
