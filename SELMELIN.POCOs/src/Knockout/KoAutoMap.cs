/*
 * Mapper that maps every public property of T by reflection as soon as it is constructed.
 */
namespace SELMELIN.POCOs.Knockout
{
    public class KoAutoMap<T> : KoObject<T> where T : class
    {
        public KoAutoMap()
        {
            this.AutoMap();
        }
    }
}
