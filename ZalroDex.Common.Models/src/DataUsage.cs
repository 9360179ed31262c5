/*
 * Records one application's bytes transferred and API call counts at a company location for a
 * single month, storing both the ids and the names.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements]
    public class DataUsage
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }      
        
        public string CompanyId { get; set; }

        public string CompanyName { get; set; }

        public string LocationId { get; set; }

        public string LocationName { get; set; }

        public string ApplicationId { get; set; }

        public string ApplicationName { get; set; }

        /// <summary>
        /// Year and Month together name the month the counters cover; nothing here checks that
        /// Month falls in 1 to 12.
        /// </summary>
        public int Year { get; set; }

        public int Month { get; set; }

        public long MonthlyBytesTransferred { get; set; }

        public int MonthlyApiAccesses { get; set; }
    }
}
