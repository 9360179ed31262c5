using System.Windows;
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
                    Show(new ManageMenuDesignsWindow(), mediator, "getmenudesignlist");
                    break;
                case "MenuDesignSchedules":
                    Show(new MenuDesignScheduleListWindow(), mediator, "getmenudesignschedulelist");
                    break;
                case "MenuPageImages":
                    Show(new MenuPageImagesListWindow(), mediator, "getmenupageimagelist");
                    break;
                case "PrintMenu":
                    Show(new PrintMenuWindow(), mediator, "getprintedmenulist");
                    break;
                case "Website":
                    Show(new ManageWebsiteWindow(), mediator, "getwebsitepagelist");
                    break;
                case "Events":
                    new EventsListWindow().ShowDialog();
                    break;
                case "EventPricingTemplates":
                    Show(new EventPricingTemplatesListWindow(), mediator, "geteventpricingtemplatelist");
                    break;
                case "MultiItems":
                    Show(new MultiItemListWindow(), mediator, "getmultiitemlist");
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
                    Show(new ManageSubscriptionWindow(), mediator, "selectsubscriptioninfo");
                    break;
                case "AgentErrorLog":
                    Show(new AgentErrorLogWindow(), mediator, "getagenterrorlogs");
                    break;
            }
        }

        private static void Show(Window window, IMediator mediator, string message)
        {
            mediator.NotifyColleagues(message);
            window.ShowDialog();
        }
    }
}
