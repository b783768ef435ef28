/*
 * Parameterless marker attribute: only its presence on a member can be detected.
 */
using System;

namespace SELMELIN.POCOs
{
    public class ValidationMainItemAttribute : Attribute
    {
        public ValidationMainItemAttribute()
        {
        }
    }
}
