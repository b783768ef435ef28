using System;
using SELMELIN.POCOs.Log;
using static SELMELIN.POCOs.Enums;

namespace SELMELIN.Data
{
    /// <summary>
    /// Writes a message of the service log (log_daemon_service) through LogManager, with its type
    /// and module as number and name.
    /// </summary>
    public class Logger
    {
        public LogDaemonServiceMessage LogMessage(LogType type, LogModule module, string brief, string details)
        {
            return new LogManager().LogDaemonServiceMessage(new LogDaemonServiceMessage
            {
                type = (int)type,
                type_descr = type.ToString(),
                module = (int)module,
                module_descr = module.ToString(),
                message_brief = brief,
                message_details = details,
                create_date = DateTime.Now,
                version = typeof(Logger).Assembly.GetName().Version.ToString()
            });
        }
    }
}
