/*
 * Tracks a batch product's size, ounces consumed, price and days on. From these and inherited
 * values it derives the ounces left, the minutes remaining and the income per minute. The derived
 * and stock-quantity fields are not stored.
 */
using ZalroDex.Common.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using System;
using System.Collections.Generic;

namespace ZalroDex.Common.Models
{
	[BsonIgnoreExtraElements]
	public class PlantShipment : MenuItemProductDetail
	{
		public PlantShipment()
		{
			ReplacesBeverageIds = new List<string> { };
		}

		public string PlantShipmentType { get; set; }

		public double BatchSize { get; set; }

		public double InitialOuncesConsumed { get; set; }

		[PrivateApiData]
		public double InitialGeneratedIncome { get; set; }

		public double OuncesConsumed { get; set; }

		[PrivateApiData]
		public double? BatchPrice { get; set; }

		public int DaysOn { get; set; }

		[BsonIgnore]
		public double EstimatedOzLeft { get { return this.BatchSize - this.OuncesConsumed; } }

		[BsonIgnore]
		public TimeSpan EstimatedKegLeftDuration
		{
			get
			{
				int minutesOn = 0;
				try
				{
					if (this.PercentFull < 1)
					{
						// With TimeOn 60 and PercentFull 0.25, 60 / 0.75 * 0.25 gives 20 minutes.
						// When PercentFull is 1 or above the result stays zero, and a conversion
						// that throws also yields zero.
						minutesOn = Convert.ToInt32((this.TimeOn / (1 - this.PercentFull)) * this.PercentFull);                
					}

					return new TimeSpan(0,minutesOn,0);
				}
				catch (Exception)
				{					
					return new TimeSpan(0,0,0);
				}

			}
		}

		[BsonIgnore]
		[PrivateApiData]
		public double? IncomePerMinuteOn
		{
			get
			{
				// Returns null rather than dividing when TimeOn is zero or negative.
				if (this.TimeOn > 0)
				{
					return this.GeneratedIncome / this.TimeOn;
				}
				else return null;
			}
		}

		[BsonIgnore]
		[PrivateApiData]
		public bool IsAggregate { get; set; }

		[BsonIgnore]
		[PrivateApiData]
		public int QuantityInStock { get; set; }	
		
		[BsonIgnore]
		[PrivateApiData]
		public int QuantityToAdd { get; set; }
	}
		
}
