using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// A company's beverage category; menus list categories by DisplayOrder and new items get the
    /// default one.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class BeverageCategory
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string CategoryName { get; set; }
        public int DisplayOrder { get; set; }
        public bool IsDefault { get; set; }
    }

    /// <summary>
    /// A company's own beverage icon; the menu only keeps the list.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class CustomBeverageIcon
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
    }
}
