using System;
using System.Collections.Generic;
using System.Linq;
using Cronos;

namespace SELMELIN.Utilities
{
    /// <summary>
    /// Dates of the iterations of a recurring action. The cron expression (five fields, or six with
    /// seconds first) gives the moments at which an iteration is published; every occurrence after
    /// startDate up to endDate (inclusive) whose iteration starts after startDate is one
    /// iteration, numbered from 1 in date order.
    /// The iteration type codes are passed in by the caller (absolute and relative): an absolute
    /// iteration starts at the occurrence itself, a relative one on the occurrence's day at the
    /// time of day of startDate. Either way the iteration lasts as long as the base action
    /// (dueDate - startDate).
    /// Each value is (start date, due date, publish date).
    /// </summary>
    public static class CronDateFunction
    {
        public static Dictionary<int, Tuple<DateTime, DateTime, DateTime>> GetDateTimesFromCronExpression(string cronExpression,
            DateTime startDate, DateTime dueDate, DateTime endDate, int dateIterationType,
            int absoluteIterationType = 10, int relativeIterationType = 20)
        {
            string expression = cronExpression.Trim();
            CronFormat format = expression.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length == 6 ? CronFormat.IncludeSeconds : CronFormat.Standard;
            CronExpression cron = CronExpression.Parse(expression, format);
            TimeSpan duration = dueDate - startDate;

            var result = new Dictionary<int, Tuple<DateTime, DateTime, DateTime>>();
            int iteration = 1;
            foreach (DateTime occurrence in cron.GetOccurrences(DateTime.SpecifyKind(startDate, DateTimeKind.Utc), DateTime.SpecifyKind(endDate, DateTimeKind.Utc), false, true))
            {
                DateTime publish = DateTime.SpecifyKind(occurrence, startDate.Kind);
                DateTime start = dateIterationType == relativeIterationType ? publish.Date.Add(startDate.TimeOfDay) : publish;
                if (start <= startDate)
                {
                    // the base action itself already covers this date
                    continue;
                }
                result.Add(iteration++, Tuple.Create(start, start.Add(duration), publish));
            }
            return result;
        }
    }
}
