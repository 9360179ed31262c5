/*
 * Records one scheduled activation of a menu design, embedding the schedule itself alongside its
 * go-active and go-inactive window, audit fields, and the Activated, DeActivated and Canceled
 * flags with their optional timestamps.
 */
using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.IdGenerators;
using MongoDB.Bson.Serialization.Attributes;


namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements]
    public class MenuDesignScheduleLog
    {
        /// <summary>
        /// When Id is null or empty on insert, the generator fills it with a new ObjectId rendered
        /// as a string.
        /// </summary>
        [BsonId(IdGenerator=typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public MenuDesignSchedule MenuDesignSchedule { get; set; }
        public DateTime GoActiveDate {get; set; }
        public DateTime GoInactiveDate {get; set; }
        public DateTime CreatedDate { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public string ModifiedBy { get; set; }
        public Boolean Activated { get; set; }
        public DateTime? ActivatedDate { get; set; }
        public Boolean DeActivated { get; set; }
        public DateTime? DeactivatedDate { get; set; }
        public Boolean Canceled { get; set; }
    }
}
