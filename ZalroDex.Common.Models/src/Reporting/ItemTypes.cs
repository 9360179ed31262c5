/*
 * Distinguishes tap items (0) from bottle display items (1) in reports.
 */
namespace ZalroDex.Common.Models.Reporting
{
    public enum ItemTypes
	{
		Tap = 0,
		BottleDisplay = 1
	}
}
