/*
 * One stored distance between a source and a destination location, each named by a company id and
 * a location id, with an ObjectId string generated for an empty Id.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models
{
	[BsonIgnoreExtraElements]
	public class LocationDistanceMap
	{
		[BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
		public string Id { get; set; }
		public string SourceCompanyId { get; set; }
		public string SourceLocationId { get; set; }
		public string DestinationCompanyId { get; set; }
		public string DestinationLocationId { get; set; }
		public double Distance { get; set; }
	}
}
