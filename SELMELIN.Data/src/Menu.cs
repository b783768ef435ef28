/*
 * Declares an empty class that has only a parameterless constructor.
 */
namespace SELMELIN.Data
{
    public class Menu
    {
        public Menu()
        {
        }
    }
}
