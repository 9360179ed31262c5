/*
 * MongoDB document for a certifying organization, holding only a name, creation date and active
 * flag; a null Id receives a generated ObjectId string on insert.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using System;

namespace ZalroDex.Common.Models.Certificates
{
    [BsonIgnoreExtraElements]
    public class CertifyingOrganization
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string OrganizationName { get; set; }
        public DateTime DateCreated { get; set; }
        public bool Active { get; set; }
    }
}
