/*
 * Downloads a feed and turns each entry into a FeedItem. The element names come from the caller's
 * FeedType, not from anything read out of the document. Parse picks the namespace and tags, and
 * CreateItem fills missing parts with empty strings and sets a date only when one parses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace ZalroDex.Services.Services.ATOMApi
{
    /// <summary>
    /// Reads an RSS, RDF or Atom feed into FeedItems
    /// </summary>
    public class FeedParser
    {
        private static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        private static readonly XNamespace Rdf = "http://purl.org/rss/1.0/";
        private static readonly XNamespace DublinCore = "http://purl.org/dc/elements/1.1/";

        /// <summary>
        /// Downloads the feed at url and returns its items; a failed download throws WebException
        /// </summary>
        public IEnumerable<FeedItem> Parse(string url, FeedType feedType)
        {
            XDocument document;
            using (var client = new WebClient())
            {
                // The whole response is read into memory before parsing, and a body that is not
                // well-formed XML makes XDocument.Load throw.
                document = XDocument.Load(new MemoryStream(client.DownloadData(url)));
            }

            switch (feedType)
            {
                case FeedType.Atom:
                    // An Atom entry falls back to summary when it has no content and to updated
                    // when it has no published date; only the first link's href is kept.
                    return document.Descendants(Atom + "entry").Select(e => CreateItem(feedType,
                        e.Element(Atom + "title"),
                        (string)e.Elements(Atom + "link").FirstOrDefault()?.Attribute("href"),
                        e.Element(Atom + "content") ?? e.Element(Atom + "summary"),
                        e.Element(Atom + "published") ?? e.Element(Atom + "updated"))).ToList();
                case FeedType.RDF:
                    return document.Descendants(Rdf + "item").Select(e => CreateItem(feedType,
                        e.Element(Rdf + "title"), (string)e.Element(Rdf + "link"),
                        e.Element(Rdf + "description"), e.Element(DublinCore + "date"))).ToList();
                default:
                    // Any other FeedType reads un-namespaced item elements, as in plain RSS; a
                    // FeedType that doesn't match the document gives an empty list rather than an
                    // error.
                    return document.Descendants("item").Select(e => CreateItem(feedType,
                        e.Element("title"), (string)e.Element("link"),
                        e.Element("description"), e.Element("pubDate"))).ToList();
            }
        }

        private static FeedItem CreateItem(FeedType feedType, XElement title, string link, XElement content, XElement date)
        {
            var item = new FeedItem
            {
                FeedType = feedType,
                Title = title?.Value ?? "",
                Link = link ?? "",
                Content = content?.Value ?? ""
            };
            DateTime publishDate;
            // A missing or unparseable date leaves PublishDate unset.
            if (date != null && DateTime.TryParse(date.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out publishDate))
            {
                item.PublishDate = publishDate;
            }
            return item;
        }
    }
}
