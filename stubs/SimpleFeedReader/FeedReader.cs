// A stand-in for the outside library SimpleFeedReader (not served by any registry), holding only
// the members the project calls: it GETs the address the caller gives and reads the items of an
// RSS 2.0, RSS 1.0 (RDF) or Atom feed with System.Xml.Linq.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;

namespace SimpleFeedReader
{
    /// <summary>
    /// Fetches a feed and lists its items.
    /// </summary>
    public class FeedReader
    {
        private static readonly HttpClient Http = new HttpClient();

        // The zone names RFC 822 allows besides numeric offsets and GMT/UT/Z.
        private static readonly Dictionary<string, string> ZoneOffsets = new Dictionary<string, string>
        {
            { "EST", "-0500" }, { "EDT", "-0400" }, { "CST", "-0600" }, { "CDT", "-0500" },
            { "MST", "-0700" }, { "MDT", "-0600" }, { "PST", "-0800" }, { "PDT", "-0700" }
        };

        /// <summary>
        /// GETs the feed at url and gives its items (RSS "item" or Atom "entry") in document order.
        /// </summary>
        public IEnumerable<FeedItem> RetrieveFeed(string url)
        {
            var xml = Http.GetStringAsync(url).ConfigureAwait(false).GetAwaiter().GetResult();
            return XDocument.Parse(xml).Descendants()
                .Where(e => e.Name.LocalName == "item" || e.Name.LocalName == "entry")
                .Select(e => new FeedItem
                {
                    Title = Child(e, "title"),
                    Date = ParseDate(Child(e, "pubDate") ?? Child(e, "published") ?? Child(e, "updated") ?? Child(e, "date"))
                })
                .ToList();
        }

        private static string Child(XElement item, string localName)
        {
            return item.Elements().FirstOrDefault(e => e.Name.LocalName == localName)?.Value.Trim();
        }

        private static DateTimeOffset ParseDate(string text)
        {
            if (text == null)
            {
                return DateTimeOffset.MinValue;
            }
            foreach (var zone in ZoneOffsets)
            {
                if (text.EndsWith(" " + zone.Key))
                {
                    text = text.Substring(0, text.Length - zone.Key.Length) + zone.Value;
                }
            }
            DateTimeOffset date;
            return DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out date) ? date : DateTimeOffset.MinValue;
        }
    }

    /// <summary>
    /// One item of a feed.
    /// </summary>
    public class FeedItem
    {
        public string Title { get; set; }

        /// <summary>
        /// Publication (or else update) date; MinValue when the feed gives none that can be read.
        /// </summary>
        public DateTimeOffset Date { get; set; }
    }
}
