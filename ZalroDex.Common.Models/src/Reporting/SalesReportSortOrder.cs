/*
 * Sorts a sales report alphabetically (0) or by total sales (1).
 */
namespace ZalroDex.Common.Models.Reporting
{
	public enum SalesReportSortOrder
	{
		Alphabetical = 0,
		TotalSales = 1
	}
}
