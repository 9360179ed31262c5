/*
 * Represents a cider style as a BeverageStyle stored in MongoDB. Its constructor starts the
 * inherited per-culture style-name map empty. Its equality and hash use Id only, with a null Id
 * hashing to -1.
 */
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models.CiderModels
{
    [BsonIgnoreExtraElements]
    public class CiderStyle : BeverageStyle
    {
        public CiderStyle()
        {
            CultureSpecificStyleNames = new Dictionary<string, string>();
        }

        public override bool Equals(object obj)
        {
            return obj is CiderStyle ciderStyle ? ciderStyle.Id != null && ciderStyle.Id.Equals(Id) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Id == null ? -1 : Id.GetHashCode();
        }
    }
}
