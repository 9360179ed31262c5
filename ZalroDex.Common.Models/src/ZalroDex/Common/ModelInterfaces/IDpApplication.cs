/*
 * Describes an application record tied to a company and location, with monthly byte and API-access
 * counters and six flags marking which content needs refreshing.
 */
namespace ZalroDex.Common.ModelInterfaces
{
    public interface IDpApplication
    {
        string Id { get; set; }
        string CompanyId { get; set; }
        string CompanyName { get; set; }
        string LocationId { get; set; }
        string LocationName { get; set; }
        long MonthlyBytesTransferred { get; set; }
        int MonthlyApiAccesses { get; set; }
        bool NeedsLayoutRefresh { get; set; }
        bool NeedsCurrentItemsRefresh { get; set; }
        bool NeedsUpcomingItemsRefresh { get; set; }
        bool NeedsEventRefresh { get; set; }
        bool NeedsAdImageRefresh { get; set; }
        bool NeedsSocialRefresh { get; set; }
    }
}
