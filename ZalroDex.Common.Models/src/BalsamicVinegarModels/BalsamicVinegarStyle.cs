/*
 * Defines a balsamic vinegar style whose identity is its Id. The constructor starts an empty
 * culture-name map, and Equals and GetHashCode both read only Id, so matching styles agree in sets
 * and dictionary keys.
 */
using System.Collections.Generic;
using ZalroDex.Common.Models.CustomBeverageModels;
using ZalroDex.Common.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace ZalroDex.Common.Models.BalsamicVinegarModels
{
    [BsonIgnoreExtraElements]
    public class BalsamicVinegarStyle : BeverageStyle
    {
        public BalsamicVinegarStyle ()
        {
            CultureSpecificStyleNames = new Dictionary<string, string> ();
        }

        /// <summary>
        /// Another BalsamicVinegarStyle matches only when its Id is non-null and equal. An instance
        /// with a null Id therefore matches none, itself included. Any other type is handed to the
        /// base Equals.
        /// </summary>
        public override bool Equals (object obj)
        {
            if (obj is BalsamicVinegarStyle)
            {
                var style = (BalsamicVinegarStyle)obj;
                return style.Id != null && style.Id.Equals(Id);
            }
            
            return base.Equals(obj         );
        }

        public override int GetHashCode ()
        {
            return Id?.GetHashCode() ?? -1;
        }
    }
}
