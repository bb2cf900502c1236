/*
 * Cache lifetimes in seconds, cast to int to set an absolute expiration offset.
 */
namespace VelnoLin.Fundamentals.CachingBehavior
{
	public enum CachingDurations
	{
		OneMinute = 60,
		ThreeMinutes = 180,
		FiveMinutes = 300,
		TenMinutes = 600,
		TwentyMinutes = 1200,
		ThirtyMinutes = 1800,
		OneHour = 3600,
		FiveHours = 18000,
		TenHours = 36000,
		OneDay = 86400
	}
}
