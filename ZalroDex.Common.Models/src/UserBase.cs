using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// What every kind of user has: the bar's users and the producers' users.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class UserBase
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string UserName { get; set; }
        public string DisplayName { get; set; }
        public bool IsSuperUser { get; set; }
        public bool AreTechSavvy { get; set; }
        public bool CanManageLocations { get; set; }
    }
}
