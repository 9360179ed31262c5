/*
 * A stored code tied to a program type and to company, location and menu ids. A document inserted
 * with an empty Id gets a generated ObjectId string.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using System;

namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements]
    public class InstallCode
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string Code { get; set; }
        public string ProgramType { get; set; }
        public string CompanyId { get; set; }
        public string LocationId { get; set; }
        public string MenuId { get; set; }
        /// <summary>
        /// Nullable, so a code can be stored with no expiry.
        /// </summary>
        public DateTime? Expiration { get; set; }
    }
}
