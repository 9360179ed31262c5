/*
 * Two change records for submission review, each wrapping a proposed producer or beverage, who
 * submitted it and when, and the outcome as separate Approved and Rejected flags with a rejection
 * reason. Neither class ignores extra elements, so stored fields with no matching property make
 * deserialization throw.
 */
using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.IdGenerators;
using MongoDB.Bson.Serialization.Attributes;


namespace ZalroDex.Common.Models
{
    public class BeverageProducerChange
    {
        [BsonId(IdGenerator=typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public BeverageProducer BeverageProducer { get; set; }
        public Boolean ChangeToExisting { get; set; }
        public User SubmittedBy { get; set; }
        public DateTime SubmissionDate { get; set; }
        /// <summary>
        /// Non-nullable, so before any decision it holds DateTime.MinValue rather than null.
        /// </summary>
        public DateTime DecisionDate { get; set; }
        public Boolean Approved { get; set; }
        public Boolean Rejected { get; set; }
        public string RejectionReason { get; set; }
    }

    public class BeverageChange
    {
        [BsonId(IdGenerator=typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public Beverage Beverage { get; set; }
        public Boolean ChangeToExisting { get; set; }
        public Boolean AdminChange { get; set; }
        public User SubmittedBy { get; set; }
        public DateTime SubmissionDate { get; set; }
        public DateTime DecisionDate { get; set; }
        public Boolean Approved { get; set; }
        public Boolean Rejected { get; set; }
        public string RejectionReason { get; set; }
    }
}
