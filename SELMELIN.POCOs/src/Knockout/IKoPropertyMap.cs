/*
 * Read-only description of one model property for Knockout: its names and type, flags for
 * ignoring, observability and validation, optional value bounds and a maximum size.
 */
using System;

namespace SELMELIN.POCOs.Knockout
{
    public interface IKoPropertyMap
    {
        string Name { get; }
        string PropertyName { get; }
        Type PropertyType { get; }
        bool isIgnored { get; }
        bool isObservable { get; }
        bool isMaxed { get; }
        bool isRequired { get; }
        bool isValidated { get; }
        bool isNotZeroReferenceID { get; }
        int? maximumValue { get; }
        int? minimumValue { get; }
        int MaxSize { get; }

    }
}
