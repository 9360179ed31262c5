using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// One element of a menu layout: its kind, margins and stacking order, optional XAML and the
    /// parameters handed to it (e.g. "on,off" seconds for the ad element).
    /// </summary>
    [BsonIgnoreExtraElements]
    public class MenuElement
    {
        public MenuElements ElementType { get; set; }
        public int ZIndex { get; set; }
        public string Xaml { get; set; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public string Parameters { get; set; }
    }
}
