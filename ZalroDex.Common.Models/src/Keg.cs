using System;
using MongoDB.Bson.Serialization.Attributes;
using ZalroDex.Common.Serialization;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// A keg on tap or in the queue; sizes are in ounces and TimeOn in minutes.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class Keg : MenuItemProductDetail
    {
        public string KegType { get; set; }

        public string Coupler { get; set; }

        public double KegSize { get; set; }

        [PrivateApiData]
        public double? KegDeposit { get; set; }

        public double InitialOuncesConsumed { get; set; }

        [PrivateApiData]
        public double InitialGeneratedIncome { get; set; }

        public double OuncesConsumed { get; set; }

        public double SamplesPoured { get; set; }

        public int DaysOn { get; set; }

        public DateTime? ServeAfter { get; set; }

        public bool ProductFinished { get; set; }

        public bool Returned { get; set; }

        public bool ShellReturnedToDistributor { get; set; }

        public DateTime? ShellReturnDate { get; set; }

        [BsonIgnore]
        public double EstimatedOzLeft { get { return this.KegSize - this.OuncesConsumed; } }

        /// <summary>
        /// Minutes left at the rate so far: TimeOn 60 with PercentFull 0.25 leaves 20 minutes; a
        /// full keg (PercentFull 1 or more) gives zero.
        /// </summary>
        [BsonIgnore]
        public TimeSpan EstimatedKegLeftDuration
        {
            get
            {
                try
                {
                    int minutesOn = 0;
                    if (this.PercentFull < 1)
                    {
                        minutesOn = Convert.ToInt32((this.TimeOn / (1 - this.PercentFull)) * this.PercentFull);
                    }

                    return new TimeSpan(0, minutesOn, 0);
                }
                catch (Exception)
                {
                    return new TimeSpan(0, 0, 0);
                }
            }
        }
    }

    /// <summary>
    /// A keg deposit line of an order.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class KegDeposit : MenuItemProductDetail
    {
        public string Description { get; set; }
        public double Price { get; set; }
    }
}
