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

    /// <summary>
    /// A KoMAP bound to the model type T; KoDataBuilder finds a type's handwritten mapper by it.
    /// </summary>
    public interface KoMAP<T> : KoMAP where T : class
    {
    }
}
