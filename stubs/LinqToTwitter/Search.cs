// A stand-in for the outside library LinqToTwitter (not served by any registry), holding only the
// members the project calls: the search query and its result.
using System.Collections.Generic;

namespace LinqToTwitter
{
    public enum SearchType
    {
        Search
    }

    /// <summary>
    /// One page of a search: the query that was asked (Type, Query) and the statuses found.
    /// </summary>
    public class Search
    {
        public SearchType Type { get; set; }

        public string Query { get; set; }

        public List<Status> Statuses { get; set; }
    }

    /// <summary>
    /// A status found by a search; the project reads none of its fields.
    /// </summary>
    public class Status
    {
    }
}
