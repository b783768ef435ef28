/*
 * Empty marker attribute, allowed only on properties, that is placed on record id fields.
 */
using System;

namespace SELMELIN.POCOs.Helpers
{
    [AttributeUsage(System.AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute { }



}
