/*
 * Lists preset report date ranges, from Yesterday to Forever, plus Custom.
 */
namespace ZalroDex.Common.Models.Reporting
{
	public enum ReportTimePeriods
	{
		Yesterday,
		TheWeek,
		TheMonth,
		TheYear,
		LastWeek,
		LastMonth,
		LastYear,
		Forever,
		Custom
	}
}
