/*
 * Stored keys and tokens for one OAuth provider, with an optional expiry.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using System;

namespace ZalroDex.Common.Models
{
	[BsonIgnoreExtraElements]
	public class OAuthInfo
	{
		[BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
		public string Id { get; set; }
		public string OAuthProvider { get; set; }
		public string PublicKey { get; set; }
		public string PrivateKey { get; set; }
		public string AccessToken { get; set; }
		public string RefreshToken { get; set; }
		/// <summary>
		/// Kind Utc makes the driver return ExpirationDate as a UTC DateTime. Null leaves no expiry
		/// stored.
		/// </summary>
		[BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
		public DateTime? ExpirationDate { get; set; }
	}
}
