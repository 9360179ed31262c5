/*
 * Stores one logged error as a MongoDB document, tagged with its company, location and
 * application, plus its time, message and stack trace.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using System;


namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements]
    public class ErrorlLog
    {
        /// <summary>
        /// StringObjectIdGenerator fills an empty Id with a new ObjectId string on insert.
        /// </summary>
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string LocationId { get; set; }
        public string LocationName { get; set; }
        public string ApplicationName { get; set; }
        public DateTime ErrorDateTime { get; set; }
        public string ErrorMessage { get; set; }
        public string StackTrace { get; set; }
    }
}
