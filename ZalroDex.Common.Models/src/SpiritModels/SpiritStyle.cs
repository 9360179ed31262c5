/*
 * Defines a BeverageStyle for spirits that starts with an empty CultureSpecificStyleNames
 * dictionary and treats two styles as equal only when the other's Id is non-null and matches,
 * hashing Id so equal styles share a hash code, with -1 for a null Id.
 */
using ZalroDex.Common.ModelInterfaces;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;

namespace ZalroDex.Common.Models.SpiritModels
{
    [BsonIgnoreExtraElements]
    public class SpiritStyle : BeverageStyle
    {

        public SpiritStyle()
        {
            this.CultureSpecificStyleNames = new Dictionary<string, string>();
        }

        public override bool Equals(object obj)
        {
            if (obj is SpiritStyle)
            {
                SpiritStyle sObj = (SpiritStyle)obj;
                return sObj.Id != null && sObj.Id.Equals(this.Id);
            }
            else
            {
                return base.Equals(obj);
            }
        }

        public override int GetHashCode()
        {
            return Id != null ? Id.GetHashCode() : -1;
        }
    }
}
