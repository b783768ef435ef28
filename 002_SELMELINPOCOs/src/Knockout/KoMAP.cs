using System.Collections.Generic;

namespace SELMELIN.POCOs.Knockout
{
    /// <summary>
    /// A Knockout model definition: name, base to extend and its property maps.
    /// </summary>
    public interface KoMAP
    {
        string ObjectName { get; }
        string Extends { get; }
        IList<IKoPropertyMap> Properties { get; }

    }
}
