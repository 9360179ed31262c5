/*
 * Soft drink form of BeverageStyle whose constructor starts CultureSpecificStyleNames as an empty
 * table. Equality and hash code depend only on Id, so two loaded copies of one stored style
 * compare equal.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models.SoftDrinkModels
{
    [BsonIgnoreExtraElements]
    public class SoftDrinkStyle : BeverageStyle
    {
        public SoftDrinkStyle()
        {
            CultureSpecificStyleNames = new Dictionary<string, string>();
        }

        public override bool Equals(object obj)
        {
            if (obj is SoftDrinkStyle)
            {
                var item = (SoftDrinkStyle)obj;
                // False when the other item has no Id, even if this one has none either.
                return item.Id != null && item.Id.Equals(Id);
            }
            else
                return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            if (Id == null)
                return -1;
            else
                return Id.GetHashCode();
        }
    }
}
