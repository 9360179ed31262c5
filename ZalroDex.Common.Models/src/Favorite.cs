/*
 * Stores one favorited item, described by level, type and name strings and its id, together with
 * the company and location it belongs to.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using System;

namespace ZalroDex.Common.Models
{
	[BsonIgnoreExtraElements]
	public class Favorite
	{
		[BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
		public string Id { get; set; }

		public string CompanyId { get; set; }

		public string CompanyName { get; set; }

		public string LocationId { get; set; }

		public string LocationName { get; set; }

		public string ItemLevel { get; set; }

		public string ItemType { get; set; }

		public string ItemName { get; set; }

		public string ItemId { get; set; }

		/// <summary>
		/// Null when no time has been recorded.
		/// </summary>
		public DateTime? LastOn { get; set; }

	}
}
