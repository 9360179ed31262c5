/*
 * Abstract root of the stored storage-location documents. BsonKnownTypes lets a read typed as this
 * base class produce any of the three listed subclasses.
 */
using ZalroDex.Common.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models
{
	[BsonIgnoreExtraElements]
	[BsonKnownTypes(typeof(StorageLocation), typeof(DistributorStorageLocation), typeof(ProducerStorageLocation))]
	public abstract class BaseStorageLocation
	{
		[BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
		public string Id { get; set; }
		public string StorageLocationName { get; set; }

		/// <summary>
		/// BsonIgnore keeps IsDirty out of stored documents, so it lives only on the in-memory
		/// object and reads back false.
		/// </summary>
		[PrivateApiData, BsonIgnore]
		public bool IsDirty { get; set; }
	}
}
