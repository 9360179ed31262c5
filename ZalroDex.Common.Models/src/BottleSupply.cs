/*
 * Stores a bottled product's inventory counts and case pricing as a MongoDB document, and derives
 * the fraction still left.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;
using ZalroDex.Common.Serialization;

namespace ZalroDex.Common.Models
{
	[BsonIgnoreExtraElements]
	public class BottleSupply : MenuItemProductDetail
	{
		public BottleSupply()
		{
			this.ContainerType = "Bottle";
		}


		public double StartingInventory { get; set; }
		
		public double Inventory { get; set; }

		[PrivateApiData]
		public double? CasePrice { get; set; }
				
		public int NbrPerCase { get; set; }
		
		public DateTime? DateAvailable { get; set; }

		public string ContainerType { get; set; }


		[BsonIgnore]
		public double PercentLeft
		{
			get
			{
				// Gives a fraction, not a percent: 6 left of 24 gives 0.25. A start of zero or
				// less returns 0 rather than dividing by it.
				if(this.StartingInventory <= 0) return 0;
				else return this.Inventory / this.StartingInventory;
			}
		}

	}
}
