/*
 * Holds one temperature sensor at a location, with its own sensor id and a single Temperature
 * value that has no unit fixed here. AssociatedDisplayDetailId links the sensor to a display
 * detail.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using Newtonsoft.Json;

namespace ZalroDex.Common.Models
{
    public class TemperatureSensor
    {
        [BsonId(IdGenerator = typeof (StringObjectIdGenerator))]
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string LocationId { get; set; }
        public string LocationName { get; set; }
        public string Description { get; set; }

        // Associated Tap Id
        public string AssociatedDisplayDetailId { get; set; }

        // Sensor specific fields
        public string TemperatureSensorId { get; set; }
        public double Temperature { get; set; }
    }
}
