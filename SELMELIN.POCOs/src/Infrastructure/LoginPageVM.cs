/*
 * Carries the single message shown on the login page, set through the constructor.
 */
using System;

namespace SELMELIN.POCOs.Infrastructure
{
    public class LoginPageVM
    {
        public String LoginMessage { get; set; }

        public LoginPageVM(String msg)
        {
            LoginMessage = msg;
        }
    }
}
