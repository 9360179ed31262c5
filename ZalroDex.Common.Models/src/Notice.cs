/*
 * Stores a notice for one company location, with its title, date, active flag and read tracking:
 * whether it has been read, by whom and by which id.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// Documents with fields not declared here still load instead of failing.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class Notice
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string LocationId { get; set; }
        public string LocationName { get; set; }
        public string NoticeTitle { get; set; }
        public DateTime NoticeDate { get; set; }
        public bool Active { get; set; }
        /// <summary>
        /// HasBeenRead, ReadBy and ReadById are separate fields; nothing here keeps them in step.
        /// </summary>
        public bool HasBeenRead { get; set; }
        public string ReadBy { get; set; }
        public string ReadById { get; set; }
        public DateTime LastUpdated { get; set; }
    }
}
