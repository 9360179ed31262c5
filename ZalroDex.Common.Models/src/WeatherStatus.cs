/*
 * One dated weather observation from a station; every measured value is nullable, so a missing
 * reading stays null rather than reading as zero.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using System;

namespace ZalroDex.Common.Models
{
    public class WeatherStatus
    {
        /// <summary>
        /// The driver generates a string ObjectId on insert when Id is null or empty.
        /// </summary>
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }

        public string StationId { get; set; }
        public DateTime ObservationDate { get; set; }
        public double? HighTemperature { get; set; }
        public double? LowTemperature { get; set; }
        public double? MeanTemperature { get; set; }
        public double? MeanHumidty { get; set; }
        public double? BarometricPressure { get; set; }
        public double? WindSpeed { get; set; }
        public double? Precipitation { get; set; }
        public double? SnowFall { get; set; }

    }
}
