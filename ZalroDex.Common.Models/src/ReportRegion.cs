/*
 * Defines a named reporting region as a MongoDB document, grouping states and locations under
 * flags for the kind of region and an optional owning company, producer or distributor.
 */
using System.Collections.Generic;
using ZalroDex.Common;
using MongoDB.Bson.Serialization.IdGenerators;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements]
    public class ReportRegion
    {
        /// <summary>
        /// Only IncludedStates starts as an empty list; IncludedLocations stays null until it is
        /// set or read from a document that has it.
        /// </summary>
        public ReportRegion()
        {
            IncludedStates = new List<string>();
        }

        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string RegionName { get; set; }
        public bool SelnoNiaRegion { get; set; }
        public bool ProducerRegion { get; set; }
        public bool DistributorRegion { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string ProducerId { get; set; }
        public string ProducerName { get; set; }
        public string ProducerType { get; set; }
        public string DistributorId { get; set; }
        public string DistrbutorName { get; set; }
        public List<string> IncludedStates { get; set; }
        public List<string> IncludedLocations { get; set; }
    }
}
