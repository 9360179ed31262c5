using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// A day the store is closed (StoreLocation.ScheduledClosedDates). No code reads its fields.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class ScheduledClosedDate
    {
    }
}
