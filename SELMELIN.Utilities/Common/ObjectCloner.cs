using Newtonsoft.Json;

namespace SELMELIN.Utilities
{
    /// <summary>
    /// Deep copies of data objects: the object is written to JSON and read back as a new object
    /// of the same type, so the copy shares no lists or child objects with the original.
    /// </summary>
    public static class ObjectCloner
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public static T Clone<T>(this T source)
        {
            if (source == null)
            {
                return default(T);
            }
            string json = JsonConvert.SerializeObject(source, settings);
            return (T)JsonConvert.DeserializeObject(json, source.GetType(), settings);
        }
    }
}
