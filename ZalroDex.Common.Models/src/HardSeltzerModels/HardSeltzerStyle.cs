/*
 * Defines a hard seltzer style identified by Id, with an empty culture-name map created at
 * construction and equality and hashing tied to Id.
 */
using System.Collections.Generic;
using ZalroDex.Common.Models.CustomBeverageModels;
using ZalroDex.Common.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace ZalroDex.Common.Models.HardSeltzerModels
{
    [BsonIgnoreExtraElements]
    public class HardSeltzerStyle : BeverageStyle
    {
        public HardSeltzerStyle ()
        {
            CultureSpecificStyleNames = new Dictionary<string, string> ();
        }

        /// <summary>
        /// Equal only to another HardSeltzerStyle sharing a non-null Id. Otherwise the base Equals
        /// decides.
        /// </summary>
        public override bool Equals (object obj)
        {
            if (obj is HardSeltzerStyle)
            {
                var style = (HardSeltzerStyle)obj;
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
