/*
 * Declares a class with no members beyond a parameterless constructor.
 */
namespace SELMELIN.Data
{
    public class validationManager
    {
        public validationManager()
        {
        }
    }
}
