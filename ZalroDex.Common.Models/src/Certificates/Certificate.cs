/*
 * Describes a certificate stored in MongoDB: its name, issuing organization, allowed ranking
 * names, images and an active flag. Stored fields with no matching property are skipped on read
 * instead of failing deserialization.
 */
using System;
using System.Collections.Generic;
using ZalroDex.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using Newtonsoft.Json;

namespace ZalroDex.Common.Models.Certificates
{
    [BsonIgnoreExtraElements]
    public class Certificate
    {
        /// <summary>
        /// When Id is empty on insert, the MongoDB driver fills it with a freshly generated
        /// ObjectId in string form.
        /// </summary>
        [BsonId (IdGenerator = typeof (StringObjectIdGenerator))]
        public string Id { get; set; }

        public string CertificateName { get; set; }

        public CertifyingOrganization Organization { get; set; }

        public bool ForSpecificBeverage { get; set; }

        public DateTime DateCreated { get; set; }

        public List<string> AvailableRankings { get; set; }

        public List<string> CertificateImageUrls { get; set; }

        public bool Active { get; set; }
    }
}
