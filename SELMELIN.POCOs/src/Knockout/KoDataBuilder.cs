/*
 * Resolves and caches one Knockout mapping object per model type. GetKoMapper looks in the cache
 * first. On a miss, it scans the model type's own assembly for a class that has a parameterless
 * constructor, implements KoMAP and implements KoMAP<> with a generic argument whose simple name
 * equals the model type's name. When no such class exists, it falls back to a KoAutoMap over the
 * type. The instance is created with Activator and stored, so later calls for the same type return
 * the same object, and the generic overload forwards to the Type overload.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace SELMELIN.POCOs.Knockout
{
    public class KoDataBuilder : IDisposable
    {
        /// <summary>
        /// Keyed by model type; holds the mapper instance each type resolved to for this builder's
        /// lifetime.
        /// </summary>
        private readonly ConcurrentDictionary<Type, KoMAP> _KoCacheMappings;

        public KoDataBuilder()
        {
            _KoCacheMappings = new ConcurrentDictionary<Type, KoMAP>();
        }

        public void Dispose()
        {
        }

        public KoMAP GetKoMapper(Type Type)
        {
            try
            {
                // Check for existing in Cache
                KoMAP cachedMapping;
                if (_KoCacheMappings.TryGetValue(Type, out cachedMapping))
                {
                    return cachedMapping;
                }

                // Create new instance of mapper
                Type mapper = Type.Assembly.GetTypes()
                    .Select(t => new { t, interfaceType = t.GetInterface(typeof(KoMAP<>).FullName) })

                    // Determine if type is a KoMAP
                    .Where(a => a.t.GetInterfaces().Contains(typeof(KoMAP)) && a.interfaceType != null && a.t.GetConstructor(Type.EmptyTypes) != null)

                    // Is the KoMAP strong typed to match our generic parameter
                    .Where(a => a.interfaceType.GetGenericArguments()[0].Name == Type.Name)
                    .Select(a => a.t)
                    .FirstOrDefault();

                // The fallback is KoAutoMap over the type; MakeGenericType throws if the type is a
                // value type, since KoAutoMap requires T : class.
                if (mapper == null)
                {
                    mapper = typeof(KoAutoMap<>).MakeGenericType(Type);
                }

                // If two threads miss the cache at once, both build a mapper, and the indexer
                // assignment below keeps whichever is written last.
                cachedMapping = Activator.CreateInstance(mapper) as KoMAP;

                // Store in Cache
                _KoCacheMappings[Type] = cachedMapping;

                return cachedMapping;
            }
            catch
            {
                // A bare throw rethrows the original exception with its stack unchanged, so
                // reflection and activation errors reach the caller as raised.
                throw;
            }
        }

        public KoMAP GetKoMapper<T>()
        {
            try
            {
                return GetKoMapper(typeof(T));
            }
            catch
            {
                throw;
            }
        }
    }
}
