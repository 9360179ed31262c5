/*
 * Lists the fields by which report figures can be grouped.
 */
using System;

namespace ZalroDex.Common.Models.Reporting
{
    public enum AggregationLevels
	{
		Beverage,
		Producer,
		Distributor,
		Type,
		Style,
		Category,
		Abv,
		TapNumber
	}
}
