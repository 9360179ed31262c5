/*
 * Holds detailed production notes for one wine, linked by WineId. Numeric measures such as
 * alcohol, pH, acidity and residual sugar are nullable doubles, so missing values stay null.
 * Harvest Brix, harvest dates, case production and new-oak share are kept as strings, and
 * WineMakers maps string keys to string values.
 */
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;

namespace ZalroDex.Common.Models.WineModels
{
    [BsonIgnoreExtraElements()]
    public class DetailedProductionNote
    {
        [BsonId(IdGenerator = typeof(MongoDB.Bson.Serialization.IdGenerators.StringObjectIdGenerator))]
        public string Id { get; set; }
        public string WineId { get; set; }
        public string WineNotes { get; set; }

        public double? PercentAlcohol { get; set; }
        public double? pH { get; set; }
        public string CaseProduction { get; set; }
        public string HarvestBrix { get; set; }
        public string HarvestDateRange { get; set; }
        public double? TonsPerAcre { get; set; }
        public double? TotalAcidity { get; set; }
        public double? ResidualSugar { get; set; }
        public string PercentNewOak { get; set; }
        public Dictionary<string, string> WineMakers { get; set; }
    }
}
