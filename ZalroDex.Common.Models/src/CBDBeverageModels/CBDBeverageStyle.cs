/*
 * CBD-specific BeverageStyle stored in MongoDB, whose equality and hash depend only on Id.
 */
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;

namespace ZalroDex.Common.Models.CBDBeverageModels
{
    [BsonIgnoreExtraElements]
    public class CBDBeverageStyle : BeverageStyle
    {
        /// <summary>
        /// Starts the localised style names empty for a new style.
        /// </summary>
        public CBDBeverageStyle()
        {
            CultureSpecificStyleNames = new Dictionary<string, string>();
        }

        public override bool Equals(object obj)
        {
            if (obj is CBDBeverageStyle)
            {
                CBDBeverageStyle al = (CBDBeverageStyle)obj;
                return al.Id != null && al.Id.Equals(Id);
            }
            return base.Equals(obj);
        }
        /// <summary>
        /// A null Id hashes to -1; otherwise the Id's string hash is used, consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            if (Id as string == null) return -1;
            else return Id.GetHashCode();
        }
    }
}
