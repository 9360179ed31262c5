/*
 * Stored per-location record naming a set of menus by id, one active menu id and a refresh flag,
 * with company and location ids and names.
 */
using ZalroDex.Common.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using System.Collections.Generic;

namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements]
    public class MetaMenuSettings
	{
		/// <summary>
		/// MenuIds starts empty, so ids can be added to a new record without a null check.
		/// </summary>
		public MetaMenuSettings()
		{
			MenuIds = new List<string>();
		}

		[BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
		public string Id { get; set; }
		public string CompanyId { get; set; }
		public string CompanyName { get; set; }
		public string LocationId { get; set; }
		public string LocationName { get; set; }

		public string ActiveMenuId { get; set; }
		public List<string> MenuIds { get; set; }
		public bool NeedsRefresh { get; set; }
	}
}
