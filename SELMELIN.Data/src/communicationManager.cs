/*
 * Declares an empty communicationManager class with only a parameterless constructor.
 */
namespace SELMELIN.Data
{
    public class communicationManager
    {
        public communicationManager()
        {
        }
    }
}
