/*
 * Three small shapes for event places: rooms, tables and event spaces. Only event spaces skip
 * unknown stored fields when read.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models
{
    public class EventRoom
    {
        public string RoomName { get; set; }
    }

    [BsonIgnoreExtraElements]
    public class EventSpace
    {
        public string Id { get; set; }
        public string EventSpaceName { get; set; }
    }
    
    public class EventTable
    {
        public string Id { get; set; }
        public string TableName { get; set; }
    }
}
