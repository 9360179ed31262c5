/*
 * Represents a sake style as a BeverageStyle stored in MongoDB. Its constructor starts the
 * inherited per-culture style-name map empty. Its equality and hash use Id only, with -1 for a
 * null Id.
 */
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models.SakeModels
{
    [BsonIgnoreExtraElements]
    public class SakeStyle : BeverageStyle
    {
        public SakeStyle()
        {
            CultureSpecificStyleNames = new Dictionary<string, string>();
        }

        public override bool Equals(object obj)
        {
            return obj is SakeStyle sakeStyle ? sakeStyle.Id != null && sakeStyle.Id.Equals(Id) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Id == null ? -1 : Id.GetHashCode();
        }
    }
}
