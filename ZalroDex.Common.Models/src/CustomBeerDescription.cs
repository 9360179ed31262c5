/*
 * Stores a company's own description and style text for one beer in one culture, keyed by the
 * beer, company and culture ids, with fields recording who added and last updated it.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using ZalroDex.Common.Serialization;
using System;

namespace ZalroDex.Common.Models
{
	[BsonIgnoreExtraElements]
	public class CustomBeerDescription
	{
		[BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
		public string Id { get; set; }

		public string BeerId { get; set; }

		public string CompanyId { get; set; }

		public string CultureId { get; set; }

		public string Description { get; set; }

        public string CustomStyle { get; set; }

        public bool Official { get; set; }

		[PrivateApiData]
		public string PosIdInfo { get; set; }

		/// <summary>
		/// DateAdded and DateUpdated are not nullable, so a stored record missing them reads back
		/// as DateTime.MinValue.
		/// </summary>
		[PrivateApiData]
		public DateTime DateAdded { get; set; }

		[PrivateApiData]
		public string AddedById { get; set; }

		[PrivateApiData]
		public string AddedBy { get; set; }

		[PrivateApiData]
		public DateTime DateUpdated { get; set; }

		[PrivateApiData]
		public string UpdatedById { get; set; }

		[PrivateApiData]
		public string UpdatedBy { get; set; }
	}
}
