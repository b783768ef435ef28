/*
 * Json.NET converter that writes any value wrapped as a type and value pair, and reads a TimeSpan
 * back from several shapes. ReadJson first tries to load a JSON object. From it, it takes either
 * an inner value token or Hours, Minutes, Seconds and Milliseconds fields. If the token is not an
 * object, it parses the reader's current value as hh:mm:ss text with an optional fraction.
 * Failures inside either path return a zero TimeSpan instead of throwing.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Custom JSON converter to help serialize the problematic TimeSpan property type
    /// </summary>
    public class TimeSpanObjectConverter : JsonConverter
    {

        public override bool CanConvert(Type objectType)
        {
            // Accepts every type, while ReadJson only ever yields a TimeSpan.
            return true;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            JObject jo = new JObject();
            Type type = value.GetType();
            // The assembly-qualified type name is written, but ReadJson never reads it back.
            jo.Add("type", type.AssemblyQualifiedName);
            jo.Add("value", JToken.FromObject(value, serializer));
            jo.WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            { 

                JObject jo = JObject.Load(reader);

                try
                {
                    JToken inner = jo["value"];
                    if (inner is JObject)
                    {
                        // A nested object in "value" is read for its time fields. If "value" is
                        // absent, the outer object itself is read.
                        jo = (JObject)inner;
                    }
                    else if (inner != null)
                    {
                        // A primitive inner value, such as a string, goes through Json.NET's own
                        // TimeSpan conversion.
                        return inner.ToObject<TimeSpan>();
                    }
                    // Days are dropped, because the span is rebuilt from hours, minutes, seconds
                    // and milliseconds only.
                    return new TimeSpan(0, (int)jo["Hours"], (int)jo["Minutes"], (int)jo["Seconds"], (int)jo["Milliseconds"]);
                }
                catch (Exception)
                {
                    return new TimeSpan();
                }

            }
            catch (Exception)
            {
                try
                {
                    // Reached when the current token is not an object, for example a plain string,
                    // so reader.Value still holds that primitive.
                    string timeString = reader.Value.ToString();
                    // Fixed positions are used: hours at 0–1, minutes at 3–4 and seconds at 6–7.
                    // The separators are never checked.
                    int Hours = Int32.Parse(timeString.Substring(0, 2));
                    int Minutes = Int32.Parse(timeString.Substring(3, 2));
                    int Seconds = Int32.Parse(timeString.Substring(6, 2));
                    int Milliseconds = 0;
                    if (timeString.Length > 8)
                    {
                        // Text after position 9 is padded or cut to three digits. For example,
                        // "08:30:15.5" gives "500" ms, and "08:30:15.1234567" gives "123".
                        Milliseconds = Int32.Parse(timeString.Substring(9).PadRight(3, '0').Substring(0, 3));
                    }

                    return new TimeSpan(0, Hours, Minutes, Seconds, Milliseconds);

                }
                catch (Exception)
                {
                    return new TimeSpan();
                }

            }
        }
    }
}
