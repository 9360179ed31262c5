/*
 * Describes an image asset for menu display, with its group, name, theme and stored file path,
 * scoped by company, location and menu ids.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.IdGenerators;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace ZalroDex.Common.Models {
    [BsonIgnoreExtraElements]
    public class MenuDisplayAsset {
        #region Main Data
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public AssetGroups AssetGroup { get; set; }
        public string AssetName { get; set; }
        public string AssetTheme { get; set; }
        public string ImageFilePath { get; set; }
        /// <summary>
        /// Holds the loaded image in memory only; BsonIgnore keeps it out of the stored document,
        /// so it is null after a read.
        /// </summary>
        [BsonIgnore]
        public object BitmapImage { get; set; }
        public string CompanyId { get; set; }
        public string LocationId { get; set; }
        public string MenuId { get; set; }
        #endregion
    }
}
