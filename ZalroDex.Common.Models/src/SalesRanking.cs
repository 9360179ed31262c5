/*
 * Pairs one beverage with its sales rank and its share of the total.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using Newtonsoft.Json;

namespace ZalroDex.Common.Models
{
    public class SalesRanking
    {
        public int Rank { get; set; }

        public double PercentOfTotal { get; set; }

        public string BeverageId { get; set; }

        public string BeverageType { get; set; }

        /// <summary>
        /// TypeNameHandling.Auto writes a $type when the runtime type differs from Beverage, so
        /// subclasses keep their type through Json.NET.
        /// </summary>
        [JsonProperty(TypeNameHandling = TypeNameHandling.Auto)]
        public Beverage Beverage { get; set; }

    }
}
