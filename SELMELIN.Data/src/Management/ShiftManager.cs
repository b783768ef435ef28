/*
 * Declares an empty manager class whose only constructor takes no arguments and does nothing.
 */
namespace SELMELIN.Data.Management
{
    public class ShiftManager
    {
        public ShiftManager() { }
    }
}
