/*
 * Maps Schedule onto the schedule table. Each stored field binds to a column of the same name: the
 * daily, weekly and monthly recurrence settings, the advanced delay, repeat, stop and expiry
 * options, and the company and audit fields. The time parts, and the weekday, month, day-of-month
 * and ordinal flags, are marked Ignore, so they have no column in this map. AutoMap is called once
 * every explicit entry is in place.
 */
using System.Linq;
using Binarytree.Data.Mapping;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;
using System.Web.UI;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;
namespace SELMELIN.POCOs
{
  public class ScheduleMap : EntityMap<Schedule>
  {
    public ScheduleMap()
    {
      // Table name this map binds Schedule to.
      EntityName = "schedule";
      // schedule_id is the row key and is read-only, so this map identifies rows by it but does
      // not write it from the object.
      Map(f => f.schedule_id).Column("schedule_id").Key().ReadOnly();
      Map(f => f.title).Column("title");
      Map(f => f.description).Column("description");
      Map(f => f.comments).Column("comments");
      // trigger_type is stored as given; nothing in this map decides which of the recurrence
      // columns below apply to a row.
      Map(f => f.trigger_type).Column("trigger_type");
      Map(f => f.start_date).Column("start_date");
      Map(f => f.daily_recur_every_days).Column("daily_recur_every_days");
      Map(f => f.weekly_recur_every_weeks).Column("weekly_recur_every_weeks");
      // Weekly and monthly day-of-week selections persist only through these columns; the Monday
      // to Sunday and MonthlyMonday to MonthlySunday flags further down are ignored.
      Map(f => f.weekly_recur_every_days_of_week).Column("weekly_recur_every_days_of_week");
      Map(f => f.monthly_recur_every_months).Column("monthly_recur_every_months");
      Map(f => f.monthly_recur_every_type).Column("monthly_recur_every_type");
      Map(f => f.monthly_recur_every_days_of_week).Column("monthly_recur_every_days_of_week");
      Map(f => f.monthly_recur_every_ordinal).Column("monthly_recur_every_ordinal");
      Map(f => f.monthly_recur_every_ordinal_days_of_week).Column("monthly_recur_every_ordinal_days_of_week");
      // Each advanced option pairs an _active flag with its amount and unit columns. All of them
      // are stored independently, so a value can remain in the table while its flag is off.
      Map(f => f.advanced_random_delay_active).Column("advanced_random_delay_active");
      Map(f => f.advanced_random_delay).Column("advanced_random_delay");
      Map(f => f.advanced_random_delay_type).Column("advanced_random_delay_type");
      Map(f => f.advanced_repeat_every_active).Column("advanced_repeat_every_active");
      Map(f => f.advanced_repeat_every).Column("advanced_repeat_every");
      Map(f => f.advanced_repeat_every_type).Column("advanced_repeat_every_type");
      Map(f => f.advanced_repeat_every_duration).Column("advanced_repeat_every_duration");
      Map(f => f.advanced_repeat_every_duration_type).Column("advanced_repeat_every_duration_type");
      Map(f => f.advanced_repeat_every_stop_all_running).Column("advanced_repeat_every_stop_all_running");
      Map(f => f.advanced_stop_if_longer_active).Column("advanced_stop_if_longer_active");
      Map(f => f.advanced_stop_if_longer).Column("advanced_stop_if_longer");
      Map(f => f.advanced_stop_if_longer_type).Column("advanced_stop_if_longer_type");
      Map(f => f.advanced_expire_date_active).Column("advanced_expire_date_active");
      Map(f => f.advanced_expire_date).Column("advanced_expire_date");
      // These audit columns are writable here even though ScheduleKo marks create_date and
      // last_update read-only; that restriction applies only on the Knockout side.
      Map(f => f.company_id).Column("company_id");
      Map(f => f.create_user).Column("create_user");
      Map(f => f.create_date).Column("create_date");
      Map(f => f.last_user).Column("last_user");
      Map(f => f.last_update).Column("last_update");
      // The time parts have no column, so a time held in start_time, create_time or last_time is
      // not saved by this map; only the date columns persist.
      Map(f => f.create_time).Ignore();
      Map(f => f.last_time).Ignore();
      Map(f => f.start_time).Ignore();
      // The day, month, day-of-month, ordinal and monthly weekday flags are not stored through
      // this map; values set on them reach the table only by way of the mapped recurrence columns.
      Map(f => f.Monday).Ignore();
      Map(f => f.Tuesday).Ignore();
      Map(f => f.Wednesday).Ignore();
      Map(f => f.Thursday).Ignore();
      Map(f => f.Friday).Ignore();
      Map(f => f.Saturday).Ignore();
      Map(f => f.Sunday).Ignore();
      Map(f => f.January).Ignore();
      Map(f => f.February).Ignore();
      Map(f => f.March).Ignore();
      Map(f => f.April).Ignore();
      Map(f => f.May).Ignore();
      Map(f => f.June).Ignore();
      Map(f => f.July).Ignore();
      Map(f => f.August).Ignore();
      Map(f => f.September).Ignore();
      Map(f => f.October).Ignore();
      Map(f => f.November).Ignore();
      Map(f => f.December).Ignore();
      // Day1 to Day31 plus DayLast, thirty-two flags in all, are likewise not stored.
      Map(f => f.Day1).Ignore();
      Map(f => f.Day2).Ignore();
      Map(f => f.Day3).Ignore();
      Map(f => f.Day4).Ignore();
      Map(f => f.Day5).Ignore();
      Map(f => f.Day6).Ignore();
      Map(f => f.Day7).Ignore();
      Map(f => f.Day8).Ignore();
      Map(f => f.Day9).Ignore();
      Map(f => f.Day10).Ignore();
      Map(f => f.Day11).Ignore();
      Map(f => f.Day12).Ignore();
      Map(f => f.Day13).Ignore();
      Map(f => f.Day14).Ignore();
      Map(f => f.Day15).Ignore();
      Map(f => f.Day16).Ignore();
      Map(f => f.Day17).Ignore();
      Map(f => f.Day18).Ignore();
      Map(f => f.Day19).Ignore();
      Map(f => f.Day20).Ignore();
      Map(f => f.Day21).Ignore();
      Map(f => f.Day22).Ignore();
      Map(f => f.Day23).Ignore();
      Map(f => f.Day24).Ignore();
      Map(f => f.Day25).Ignore();
      Map(f => f.Day26).Ignore();
      Map(f => f.Day27).Ignore();
      Map(f => f.Day28).Ignore();
      Map(f => f.Day29).Ignore();
      Map(f => f.Day30).Ignore();
      Map(f => f.Day31).Ignore();
      Map(f => f.DayLast).Ignore();
      Map(f => f.First).Ignore();
      Map(f => f.Second).Ignore();
      Map(f => f.Third).Ignore();
      Map(f => f.Fourth).Ignore();
      Map(f => f.Last).Ignore();
      Map(f => f.MonthlyMonday).Ignore();
      Map(f => f.MonthlyTuesday).Ignore();
      Map(f => f.MonthlyWednesday).Ignore();
      Map(f => f.MonthlyThursday).Ignore();
      Map(f => f.MonthlyFriday).Ignore();
      Map(f => f.MonthlySaturday).Ignore();
      Map(f => f.MonthlySunday).Ignore();
      // AutoMap comes after every explicit Map and Ignore call, so keep new entries above it.
      AutoMap();
    }
  }
}
