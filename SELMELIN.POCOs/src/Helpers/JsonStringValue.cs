/*
 * Holds a single string in the property vall and has a public parameterless constructor.
 */
namespace SELMELIN.POCOs.Helpers
{
    public class JsonStringValue
    {
        public JsonStringValue()
        {

        }

        public string vall { get; set; }
    }
}
