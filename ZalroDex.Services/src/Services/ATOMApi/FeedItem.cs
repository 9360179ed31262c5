using System;

namespace ZalroDex.Services.Services.ATOMApi
{
    /// <summary>
    ///   Item in the feed
    /// </summary>
    public class FeedItem
    {
        #region Properties

        /// <summary>
        ///   Get or Set the link of the FeedItem
        /// </summary>
        public string Link { get; set; }

        /// <summary>
        ///   Get or Set the title of the RSSFeedItem
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        ///   Get or Set the body of the FeedItem
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        ///   Get or Set date when the FeedItem was published
        /// </summary>
        public DateTime PublishDate { get; set; }

        /// <summary>
        /// RSS or Atom
        /// </summary>
        public FeedType FeedType { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public FeedItem ()
        {
            // Strings start empty rather than null, so readers need no null checks.
            Link = "";
            Title = "";
            Content = "";
            // Defaults are midnight today in local time, with the item marked as RSS.
            PublishDate = DateTime.Today;
            FeedType = FeedType.RSS;
        }

        #endregion
    }
}
