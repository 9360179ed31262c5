/*
 * Orders a printed menu alphabetically (0) or by tap number (1).
 */
namespace ZalroDex.Common.Models.Reporting
{
	public enum PrintMenuSortOrder
	{
		Alphabetical = 0,
		TapNumber = 1
	}
}
