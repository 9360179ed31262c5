/*
 * Represents an olive oil style as a BeverageStyle stored in MongoDB. Its constructor starts the
 * inherited per-culture style-name map empty. Its equality and hash depend only on Id, with -1 for
 * a null Id.
 */
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models.OliveOilModels
{
    [BsonIgnoreExtraElements]
    public class OliveOilStyle : BeverageStyle
    {
        public OliveOilStyle()
        {
            CultureSpecificStyleNames = new Dictionary<string, string>();
        }

        public override bool Equals(object obj)
        {
            return obj is OliveOilStyle oliveOilStyle ? oliveOilStyle.Id != null && oliveOilStyle.Id.Equals(Id) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Id == null ? -1 : Id.GetHashCode();
        }
    }
}
