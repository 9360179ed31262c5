/*
 * Chooses whether a report is broken down by brewery or style.
 */
namespace ZalroDex.Common.Models.Reporting
{
	public enum ReportByItems
	{
		Brewery,
		BeerStyle
	}
}
