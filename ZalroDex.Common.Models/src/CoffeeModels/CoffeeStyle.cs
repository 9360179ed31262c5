/*
 * Defines a coffee style identified by Id. The constructor prepares an empty culture-name map, and
 * equality and hashing both depend only on Id.
 */
using System.Collections.Generic;
using ZalroDex.Common.Models.CustomBeverageModels;
using ZalroDex.Common.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace ZalroDex.Common.Models.CoffeeModels
{
    [BsonIgnoreExtraElements]
    public class CoffeeStyle : BeverageStyle
    {
        public CoffeeStyle ()
        {
            CultureSpecificStyleNames = new Dictionary<string, string> ();
        }

        /// <summary>
        /// Another CoffeeStyle is equal only when its Id is non-null and matches. An Id-less style
        /// matches nothing, and other types fall back to the base Equals.
        /// </summary>
        public override bool Equals (object obj)
        {
            if (obj is CoffeeStyle)
            {
                var style = (CoffeeStyle)obj;
                return style.Id != null && style.Id.Equals(Id);
            }
            
            return base.Equals(obj        );
        }

        public override int GetHashCode ()
        {
            return Id?.GetHashCode() ?? -1;
        }
    }
}
