using ZalroDex.Common.Models;
using ZalroDex.Operation.Views;
using WPF.MVVMFramework.Services.Contracts;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// Opens the venue's settings screens from the main window (menus and their designs,
    /// schedules and page images, printed menus, website pages, events and their pricing templates,
    /// multi items, notices, password, subscription, agent error log): each window is built, then told
    /// to load its list with the message its view model listens on, then shown.
    /// </summary>
    public static class VenueScreenOpener
    {
        public static void Open(string screen, StoreLocation storeLocation, IMediator mediator)
        {
            switch (screen)
            {
                case "Settings":
                    new SettingsWindow().ShowDialog();
                    break;
                case "MenuDesigns":
                    ScreenOpener.Show(new ManageMenuDesignsWindow(), mediator, "getmenudesignlist", null);
                    break;
                case "MenuDesignSchedules":
                    ScreenOpener.Show(new MenuDesignScheduleListWindow(), mediator, "getmenudesignschedulelist", null);
                    break;
                case "MenuPageImages":
                    ScreenOpener.Show(new MenuPageImagesListWindow(), mediator, "getmenupageimagelist", null);
                    break;
                case "PrintMenu":
                    ScreenOpener.Show(new PrintMenuWindow(), mediator, "getprintedmenulist", null);
                    break;
                case "Website":
                    ScreenOpener.Show(new ManageWebsiteWindow(), mediator, "getwebsitepagelist", null);
                    break;
                case "Events":
                    new EventsListWindow().ShowDialog();
                    break;
                case "EventPricingTemplates":
                    ScreenOpener.Show(new EventPricingTemplatesListWindow(), mediator, "geteventpricingtemplatelist", null);
                    break;
                case "MultiItems":
                    ScreenOpener.Show(new MultiItemListWindow(), mediator, "getmultiitemlist", null);
                    break;
                case "Notices":
                    var importantNoticesWindow = new ImportantNoticesWindow();
                    mediator.NotifyColleagues("selectstore", storeLocation);
                    importantNoticesWindow.ShowDialog();
                    break;
                case "ChangePassword":
                    new ChangePasswordWindow().ShowDialog();
                    break;
                case "Subscription":
                    ScreenOpener.Show(new ManageSubscriptionWindow(), mediator, "selectsubscriptioninfo", null);
                    break;
                case "AgentErrorLog":
                    ScreenOpener.Show(new AgentErrorLogWindow(), mediator, "getagenterrorlogs", null);
                    break;
            }
        }
    }
}
