/*
 * Selects whether reports work per beverage or per beverage type.
 */
namespace ZalroDex.Common.Models.Reporting
{
	public enum ItemGranularity
	{

		Beverages = 0,

		BeverageTypes = 1,
	}
}
