/*
 * Kombucha style on the BeverageStyle base that starts with an empty per-culture name dictionary.
 * Equality needs the other style's Id to be non-null and matching, and hashing follows Id,
 * returning -1 without one.
 */
using System.Collections.Generic;
using ZalroDex.Common.Models.BeerModels;
using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models.KombuchaModels
{
    [BsonIgnoreExtraElements]
    public class KombuchaStyle : BeverageStyle
    {
        public KombuchaStyle() : base()
        {
            CultureSpecificStyleNames = new Dictionary<string, string>();
        }

        public override bool Equals(object obj)
        {
            if (obj is KombuchaStyle)
            {
                var style = (KombuchaStyle)obj;
                return style.Id != null && style.Id.Equals(Id);
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            if (Id == null) return -1;
            return Id.GetHashCode();
        }
    }
}
