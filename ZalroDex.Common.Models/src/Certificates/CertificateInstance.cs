/*
 * Records one award of a Certificate, keeping the whole Certificate object embedded together with
 * producer and beverage Ids and names, a ranking name, a numeric rank order and an award date.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using Newtonsoft.Json;

namespace ZalroDex.Common.Models.Certificates
{
    [BsonIgnoreExtraElements]
    public class CertificateInstance
    {
        /// <summary>
        /// Left empty, Id is filled on insert with a new ObjectId string by the driver's generator.
        /// </summary>
        [BsonId (IdGenerator = typeof (StringObjectIdGenerator))]
        public string Id { get; set; }

        public Certificate Certificate { get; set; }

        public string BeverageProducerId { get; set; }

        public string BeverageProducerName { get; set; }

        public string BeverageId { get; set; }

        public string BeverageName { get; set; }

        public string RankingName { get; set; }

        public int RankOrder { get; set; }

        public DateTime DateAwarded { get; set; }
    }
}
