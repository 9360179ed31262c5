/*
 * Stored notes on one beverage by one taster, with the taster's type, a culture id for the notes,
 * and when the record was added and last updated.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using System;

namespace ZalroDex.Common.Models
{
	[BsonIgnoreExtraElements]
	public class TastingNotes
	{
		[BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
		public string Id { get; set; }
		public string BeverageId { get; set; }
		public string TasterId { get; set; }
		public string TasterType { get; set; }
		public string CultureId { get; set; }
		public string Notes { get; set; }
		public DateTime DateAdded { get; set; }
		public DateTime DateUpdated { get; set; }
	}
}
