/*
 * Holds a hop's name, region and four numeric compound values. Each value is 0 until set, and a
 * string ObjectId is generated on insert.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models.Ingredients
{
    [BsonIgnoreExtraElements]
    public class Hops
    {
        [BsonId (IdGenerator = typeof (StringObjectIdGenerator))]
        public string Id { get; set; }

        public string HopName { get; set; }

        public string Region { get; set; }

        /// <summary>
        /// Plain doubles, so a missing stored value reads as 0 rather than null.
        /// </summary>
        public double Farnesene { get; set; }

        public double Caryophyllene { get; set; }

        public double Humulene { get; set; }

        public double Myrcene { get; set; }
    }
}
