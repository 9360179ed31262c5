/*
 * Stores a vineyard document with its name, website, description and postal address. It also
 * places the vineyard by country, region, subregion and appellation, each held both as a display
 * name and as an Id. The Id is generated as a string ObjectId when it is empty at insert.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models.WineModels
{
    [BsonIgnoreExtraElements]
    public class Vineyard 
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string Name { get; set; }
        public string Website { get; set; }
        public string Description { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }
        public string CountryId { get; set; }
        public string Region { get; set; }
        public string RegionId { get; set; }
        public string Subregion { get; set; }
        public string SubregionId { get; set; }
        public string Appellation { get; set; }
        public string AppellationId { get; set; }
    }
}
