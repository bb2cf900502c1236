/*
 * Decides whether an activation schedule is due at the current local time. ShouldActivateNow needs
 * both DayMatches and TimeMatches to be true, and each of them reads DateTime.Now separately.
 */
using System;

namespace Evvovik.Sidexis.Services.Common.Contracts
{
	public static class ActivationSettingsDatagramExtensions
	{
		public static bool ShouldActivateNow(this ActivationSettingsDatagram activation)
		{
			return activation != null && activation.DayMatches() && activation.TimeMatches();
		}

		public static bool DayMatches(this ActivationSettingsDatagram activation)
		{
			// Never and any undefined value fall to default and return false. For weekly runs,
			// DayOfInterval counts 1 as Monday through 7 as Sunday.
			switch (activation.DeletionInterval)
			{
				case DeletionInterval.EveryDay:
					return true;

				case DeletionInterval.EveryWeek:
					return DayOfWeekMatches(activation.DayOfInterval);

				case DeletionInterval.EveryMonth:
					return DayOfMonthMatches(activation.DayOfInterval);

				default:
					return false;
			}
		}

		public static bool TimeMatches(this ActivationSettingsDatagram activation)
		{
			var targetTimeOfDay = BuildTimeOfDay(activation.TimeOfDayHour, activation.TimeOfDayMinute);

			// Matches from hh:mm:00 up to 59 seconds later, exclusive, so 23:00:58.999 matches and
			// 23:00:59 does not; an hour of 24 or more never matches.
			return TimeOfDayMatchesRoughly(DateTime.Now.TimeOfDay, targetTimeOfDay, new TimeSpan(0, 0, 59));
		}

		private static bool TimeOfDayMatchesRoughly(TimeSpan currentTimeOfDay, TimeSpan targetTimeOfDay, TimeSpan maximumDelay)
		{
			var delay = currentTimeOfDay.Subtract(targetTimeOfDay);

			return delay >= TimeSpan.Zero && delay < maximumDelay;
		}

		private static TimeSpan BuildTimeOfDay(short timeOfDayHour, short timeOfDayMinute)
		{
			return new TimeSpan(timeOfDayHour, timeOfDayMinute, 0);
		}

		private static bool DayOfWeekMatches(short targetDay)
		{
			return GetNumericDayOfWeek() == targetDay;
		}

		private static bool DayOfMonthMatches(short targetDay)
		{
			var day = DateTime.Now.Day;

			// A target beyond the month's length falls on its last day: a target of 31 in a 30-day
			// month matches on the 30th.
			return day == targetDay || (day < targetDay && TodayIsLastDayInMonth());
		}

		private static bool TodayIsLastDayInMonth()
		{
			var now = DateTime.Now;

			return DateTime.DaysInMonth(now.Year, now.Month) == now.Day;
		}

		private static int GetNumericDayOfWeek()
		{
			var day = DateTime.Now.DayOfWeek;

			return day == DayOfWeek.Sunday ? 7 : (int)day;
		}
	}
}
