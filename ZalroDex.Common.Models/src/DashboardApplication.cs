/*
 * Describes a dashboard application's current version, release date, version link and release
 * notes as a MongoDB document.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using System;

namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements]
    public class DashboardApplication

    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }

        public string ApplicationName { get; set; }

        public string CurrentVersion { get; set; }

        /// <summary>
        /// On reading, ReleaseDate comes back with DateTimeKind.Unspecified instead of the driver's
        /// default kind.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Unspecified)]
        public DateTime ReleaseDate { get; set; }

        public string LinkToVersion { get; set; }

        public string WhatsNew { get; set; }        
    }
   
}
