/*
 * Declares an empty class that has just a parameterless constructor.
 */
using BTInfra.Data;
using SELMELIN.POCOs;

namespace SELMELIN.Data
{
    public class LoginInfoHeader
    {
        public LoginInfoHeader()
        {

        }
    }
}
