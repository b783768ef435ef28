/*
 * Carries an external authentication error as a message and its details, both set once through the
 * constructor.
 */
using System;

namespace SELMELIN.POCOs.Infrastructure
{
    public class ExternalAuthErrorVM
    {
        public String message { get; set; }
        public String details { get; set; }

        public ExternalAuthErrorVM(String msg, String dts)
        {
            message = msg;
            details = dts;
        }
    }
}
