/*
 * Holds lists of search terms and blacklisted terms, scoped by CompanyId and LocationId, with an
 * IsGlobal flag. Neither list has an initializer, so both are null until assigned or loaded.
 */
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements()]
    public class TwitterSearchCriteria
    {
        [BsonId(IdGenerator = typeof (StringObjectIdGenerator))]
        public string Id { get; set; }

        public string CompanyId { get; set; }
        public string LocationId { get; set; }
        public bool IsGlobal { get; set; }

        public List<string> SearchCriteria { get; set; }
        public List<string> BlackList { get; set; }
    }
}
