/*
 * Drives the venue-settings view models through their commands and mediator messages and checks
 * what they post to a fake dashboard or send to a listener. Each test seeds the fake's answers by
 * request path, builds a view model on the shared mediator, selects an item with a mediator
 * notification, runs commands, then reads back the posted object or the view model's state.
 * Dialogs are answered through ShimWindow.Answer, which a test may swap for a lambda that fills in
 * the dialog before it returns. The answer keys assume the signed-in session belongs to company c1
 * and location l1, and the saved names assume user Sam.
 */
extern alias rest;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using WPF.MVVMFramework.Services.CommonServices;
using Xunit;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.BeerModels;
using ZalroDex.Common.Models.Reporting;
using ZalroDex.Tests.App001;
using ZalroDex.Tests.Services;
using rest::ZalroDex.Operation.ViewModels;
using rest::ZalroDex.Operation.Views;
using rest::ZalroDex.Operation.Views.Reports;
using FrameworkElement = rest::System.Windows.FrameworkElement;
using MessageBox = rest::System.Windows.MessageBox;
using IDashboardService = rest::ZalroDex.Services.ServiceInterfaces.IDashboardService;
using ObjectDataSource = rest::Telerik.Reporting.ObjectDataSource;
using PictureBox = rest::Telerik.Reporting.PictureBox;
using RoutedEventArgs = rest::System.Windows.RoutedEventArgs;
using ClipboardHelper = rest::ZalroDex.Operation.Utilities.ClipboardHelper;
using SelectEventPricingTemplateWindow = rest::ZalroDex.Operation.Controls.SelectEventPricingTemplateWindow;
using SelectMenuTemplateWindow = rest::ZalroDex.Operation.Controls.SelectMenuTemplateWindow;
using ShimWindow = rest::System.Windows.ShimWindow;
using UploadImageControl = rest::ZalroDex.Operation.Controls.UploadImageControl;
using UserWindow = rest::ZalroDex.Operation.Views.UserWindow;

namespace ZalroDex.Tests.OperationRest
{
    /// <summary>
    /// The venue settings screens' jobs through their own view models, with a fake dashboard.
    /// They share one session state and the dialogs' answer, so they run one at a time.
    /// </summary>
    [Collection("rest")]
    public class RestJobTests
    {
        /// <summary>
        /// Fresh for each test, because xUnit builds a new instance per test; answers, posts and
        /// password changes from one test never reach another.
        /// </summary>
        private readonly FakeDashboard _dashboard = new FakeDashboard();
        private readonly Mediator _mediator = new Mediator();
        /// <summary>
        /// Registered on the mediator so a test can read what a view model broadcast, such as
        /// optional prices, an updated formula or the chosen event instance.
        /// </summary>
        private readonly RestListener _listener = new RestListener();

        /// <summary>
        /// Runs before every test. The order matters: the listener must be registered before any
        /// view model notifies, and the session and dialog answer must be reset because they are
        /// shared state that an earlier test may have changed.
        /// </summary>
        public RestJobTests()
        {
            _mediator.Register(_listener);
            RestSession.SignIn();
            // Declines every dialog unless a test replaces this answer, so a test that does not
            // expect a dialog cannot accidentally accept one.
            ShimWindow.Answer = w => false;
        }

        /// <summary>
        /// Builds a keg tap at display order `order` with two menu prices: p1 is a 16-unit pint at
        /// 6 and p2 is a 60-unit pitcher at 20. The beer has ABV 5.5. Passing a beverage type other
        /// than Beer lets a test check filtering by supported type.
        /// </summary>
        private static MenuItem Keg(string tap, int order, string beverageType = "Beer")
        {
            return new MenuItem
            {
                MenuItemDisplayDetail = new Tap { DisplayName = tap, DisplayOrder = order, DisplayGroup = "Main" },
                MenuItemProductDetail = new Keg
                {
                    BeverageType = beverageType,
                    FullBeverageName = "Brewer " + tap + " Ale",
                    KegPrice = 150,
                    KegSize = 1984,
                    Beverage = new Beer { Id = "b" + tap, BeerName = tap + " Ale", Abv = 5.5, BeverageProducer = new Brewery { ProducerName = "Brewer", Location = "Portland" } },
                    Prices = new List<ItemPrice>
                    {
                        new ItemPrice { Id = "p1", DisplayName = "Pint", DisplaySize = 16, Price = 6, DisplayOnMenu = true },
                        new ItemPrice { Id = "p2", DisplayName = "Pitcher", DisplaySize = 60, Price = 20, DisplayOnMenu = true }
                    }
                }
            };
        }

        [Fact]
        public void PricingFormula_CasePricesAndTheirOptionsCostTheCasePricePerOunceAndWineGetsItsType()
        {
            // The view model has to exist before the two notifications below, or it would not
            // receive the formula type and script.
            var viewModel = new EvaluatePricingFormulaViewModel(_mediator);
            _mediator.NotifyColleagues("usepricingformulatype", "Bottles");
            // The script computes perBottle = 24 / 12 = 2. For a Red wine the bottle price is 2 *
            // 3 = 6, and the single optional Bucket price is 2 * 10 = 20.
            _mediator.NotifyColleagues("usepricingformula",
                "var perBottle = casePrice / nbrPerCase;\n" +
                "var prices = JSON.stringify([{ DisplayName: 'Bottle', DisplaySize: 12, Price: perBottle * (wineType === 'Red' ? 3 : 2) }]);\n" +
                "var optionalPrices = JSON.stringify([[{ DisplayName: 'Bucket', DisplaySize: 12, Price: perBottle * 10 }]]);");
            // Picking Wine is what makes the script's wineType available; the assertion below
            // expects the Red multiplier of 3, not the default of 2.
            viewModel.SelectedBeverageType = viewModel.SupportedBeverageTypes.Single(t => t.BeverageType == "Wine");
            viewModel.WineType = "Red";
            viewModel.CasePrice = 24;
            viewModel.NbrPerCase = 12;

            viewModel.CalculatePricingCommand.Execute(null);
            viewModel.CurrentItemPrice = viewModel.ItemPrices.Single();
            Assert.Equal(6, viewModel.ItemPrices.Single().Price);
            // Cost per ounce is the case price over the total ounces in the case: 24 / (12 bottles
            // * 12 oz) = 24 / 144, about 0.1667, checked to six decimal places.
            Assert.Equal(24.0 / (12 * 12), viewModel.ItemPrices.Single().CostOz, 6);
            Assert.True(viewModel.PriceOptionsAvailable);

            // This must be created before PriceOptionsCommand runs, so that it is subscribed when
            // the options are broadcast.
            var options = new OptionalPricesViewModel(_mediator);
            viewModel.PriceOptionsCommand.Execute(null);
            // Each option is costed the same way as the price it can replace, so its cost per
            // ounce matches the bottle's.
            Assert.Equal(24.0 / (12 * 12), _listener.OptionalPrices.Single().CostOz, 6);
            options.CurrentItemPrice = options.OptionalPricesForPour.Single();
            options.SelectOptionalPriceCommand.Execute(null);

            // Choosing an option replaces the current price entry in place. The list still has one
            // entry, now the Bucket at 20, and that entry is also the current selection.
            Assert.Equal("Bucket", viewModel.ItemPrices.Single().DisplayName);
            Assert.Equal(20, viewModel.ItemPrices.Single().Price);
            Assert.Same(viewModel.ItemPrices.Single(), viewModel.CurrentItemPrice);
        }

        [Fact]
        public void PricingFormula_APriceBeyondTheOptionListsHasNoOptions()
        {
            var viewModel = new EvaluatePricingFormulaViewModel(_mediator);
            _mediator.NotifyColleagues("usepricingformulatype", "Bottles");
            // There are two prices but only one inner list in optionalPrices. The lists line up
            // with the prices by position, so the second price has no list of its own.
            _mediator.NotifyColleagues("usepricingformula",
                "var prices = JSON.stringify([{ DisplayName: 'Bottle', DisplaySize: 12, Price: 6 }, { DisplayName: 'Two', DisplaySize: 24, Price: 11 }]);\n" +
                "var optionalPrices = JSON.stringify([[{ DisplayName: 'Bucket', DisplaySize: 12, Price: 20 }]]);");
            viewModel.CasePrice = 24;
            viewModel.NbrPerCase = 12;
            viewModel.CalculatePricingCommand.Execute(null);

            // Selecting the last price, at index 1, goes past the single option list at index 0.
            viewModel.CurrentItemPrice = viewModel.ItemPrices.Last();

            Assert.False(viewModel.PriceOptionsAvailable);
        }

        [Fact]
        public void PricingFormula_EditedValuesRewriteOnlyTheirLines()
        {
            var viewModel = new UserEditPricingFormulaViewModel(_mediator);
            // A surfaced name that the script never sets is not listed.
            _mediator.NotifyColleagues("usepricingformula",
                "var markupBottle = 4;\nvar markup = 3;\nvar surfacedVariables = 'markup,Markup,number,base,Base,number';\nvar prices = JSON.stringify([]);");

            // The new value is written back only to the line that assigns markup. The markupBottle
            // line starts with the same text, but the assertion shows it is left untouched.
            viewModel.SurfacedVariables.Single().Value = 2.5;
            viewModel.SaveCommand.Execute(null);

            // Lines are rejoined with CRLF and a trailing CRLF is added, so the expected text
            // differs from the LF-joined input even where values are unchanged.
            Assert.Equal("var markupBottle = 4;\r\nvar markup = 2.5;\r\nvar surfacedVariables = 'markup,Markup,number,base,Base,number';\r\nvar prices = JSON.stringify([]);\r\n",
                _listener.UpdatedPricingFormula);
        }

        [Fact]
        public void PrintMenu_RowsFollowTheTapsWithTheEventPrices()
        {
            DisplayReportWindow shown = null;
            // This captures the report window instead of blocking on it. Returning null stands for
            // a window that was shown without giving a dialog result.
            ShimWindow.Answer = w => { shown = w as DisplayReportWindow; return null; };
            _dashboard.Answers["PrintedMenu/c1/l1"] = new List<PrintedMenu>
            {
                new PrintedMenu
                {
                    // Keg menus sorted by tap number, using event pricing from event e1, and
                    // listing Beer only.
                    PrintedMenuName = "Tap List", ContainerType = "Keg", SortOrder = "Tap Number", MenuDesignTemplate = "<Report />",
                    UseEventPricing = true, EventId = "e1",
                    SupportedBeverageTypes = new List<SupportedBeverageType> { new SupportedBeverageType { BeverageType = "Beer" } }
                }
            };
            _dashboard.Answers["Event/e1"] = new Event
            {
                Id = "e1", EventName = "Happy Hour", OverrideExistingPrices = true, ApplyToCurrentOnTapList = true,
                EventPricingFormula = "var prices = JSON.stringify([{ Id: 'p1', DisplayName: 'Pint', DisplaySize: 16, Price: 4.5, DisplayOnMenu: true }]);\nvar applyEventPrices = true;"
            };
            // The taps are out of order, and tap 3 is a Cider. The rows are expected to come out
            // as taps 1 and 2 only, sorted by display order, with Cider dropped because it is not
            // a supported type.
            _dashboard.Answers["MenuItems/c1/l1/Tap"] = new List<MenuItem> { Keg("2", 2), Keg("1", 1), Keg("3", 3, "Cider") };
            var viewModel = new PrintMenuViewModel(_dashboard, _mediator);
            _mediator.NotifyColleagues("getprintedmenulist");

            viewModel.PrintMenuCommand.Execute(null);

            // If no report window was shown, the failure message lists the message boxes that
            // appeared instead.
            Assert.True(shown != null, string.Join("|", MessageBox.Shown));
            var report = shown.ReportViewer1.ReportSource.ReportDocument;
            // The report's rows are read straight from its object data source to check the per-tap
            // values.
            var rows = (List<PrintMenuItem>)((ObjectDataSource)report.DataSource).DataSource;
            Assert.Equal(new[] { "1", "2" }, rows.Select(r => r.TapName));
            Assert.All(rows, r => Assert.Equal(4.5, r.Price1));
            Assert.All(rows, r => Assert.Equal(20, r.Price2));
            Assert.Equal(5.5, rows[0].Abv);
            Assert.Equal("https://logo.example/bar.png", ((PictureBox)report.Items[0].Items[0]).Value);
        }

        [Fact]
        public void PrintedMenuDesign_BottleMenusKeepTheirContainerAndTickedTypes()
        {
            _dashboard.Answers["Events/c1/l1"] = new List<Event>
            {
                new Event { Id = "e1", EventName = "Trivia", IsCurrent = true },
                new Event { Id = "e2", EventName = "Happy Hour", IsCurrent = true }
            };
            var viewModel = new DesignPrintMenuViewModel(_dashboard, _mediator);
            // A Bottle/Can menu must map to the bottle display item type. Its event id e2 must
            // resolve against the Events list answered above, so that the saved event name becomes
            // Happy Hour.
            _mediator.NotifyColleagues("selectprintedmenu", new PrintedMenu
            {
                Id = "m1", PrintedMenuName = "Bottles", ContainerType = "Bottle/Can", SortOrder = "Alphabetical", UseEventPricing = true, EventId = "e2",
                SupportedBeverageTypes = new List<SupportedBeverageType> { new SupportedBeverageType { BeverageType = "Beer" } }
            });

            Assert.Equal(ItemTypes.BottleDisplay, viewModel.ItemType);
            Assert.Equal("e2", viewModel.SelectedEvent.Id);
            Assert.Equal(new[] { "Beer", "Cider" }, viewModel.AvailableBeverageTypes.Select(t => t.BeverageType));
            // Ticking Cider adds it to the menu's supported types alongside the Beer it was loaded
            // with.
            viewModel.AvailableBeverageTypes.Single(t => t.BeverageType == "Cider").Selected = true;
            viewModel.SaveCommand.Execute(null);

            var saved = (PrintedMenu)_dashboard.Posted("PrintedMenu").Single();
            Assert.Equal("Bottle/Can", saved.ContainerType);
            Assert.Equal("Alphabetical", saved.SortOrder);
            Assert.Equal(new[] { "Beer", "Cider" }, saved.SupportedBeverageTypes.Select(t => t.BeverageType));
            Assert.Equal("Happy Hour", saved.EventName);
        }

        [Fact]
        public void Menu_AdvertisementTimingIsReadFromAndSavedToTheAdElement()
        {
            var viewModel = new MenuViewModel(_dashboard, _mediator);
            // The ad element's Parameters hold two comma-separated numbers: on duration, then off
            // duration. Here that is 15 then 90.
            var menu = new MenuSettings
            {
                MenuName = "Bar",
                MenuElements = new List<MenuElement>
                {
                    new MenuElement { ElementType = MenuElements.Menu },
                    new MenuElement { ElementType = MenuElements.Advertisements, Parameters = "15,90" }
                }
            };
            _mediator.NotifyColleagues("selectmenu", menu);

            Assert.Equal(15, viewModel.AdImageOnDuration);
            Assert.Equal(90, viewModel.AdImageOffDuration);
            viewModel.AdImageOnDuration = 20;
            viewModel.AdImageOffDuration = 60;
            viewModel.SaveCommand.Execute(null);

            var saved = (MenuSettings)_dashboard.Posted("MenuSetting").Single();
            // On save the two durations are written back in the same order, so 20 and 60 become
            // "20,60".
            Assert.Equal("20,60", saved.MenuElements.Single(e => e.ElementType == MenuElements.Advertisements).Parameters);

            // A template's ad element keeps its own timing when the menu is saved.
            _dashboard.Answers["MenuTemplates"] = new List<MenuSettings>
            {
                new MenuSettings { MenuElements = new List<MenuElement> { new MenuElement { ElementType = MenuElements.Advertisements, Parameters = "5,30" } } }
            };
            // The dialog lambda picks the only template before returning true, the same as a user
            // choosing it and confirming.
            ShimWindow.Answer = w => { ((SelectMenuTemplateWindow)w).SelectedTemplate = ((SelectMenuTemplateWindow)w).MenuTemplates.Single(); return true; };
            viewModel.UseTemplateCommand.Execute(null);
            viewModel.SaveCommand.Execute(null);
            // After using the template and saving, the menu holds only the template's single ad
            // element, and its 5,30 timing is not overwritten by the view model's 20 and 60.
            Assert.Equal("5,30", menu.MenuElements.Single().Parameters);
        }

        [Fact]
        public void MenuDesignSchedule_EachMenuKeepsItsDesignsWhateverOrderItWasTicked()
        {
            // Only menus with flex layout can be assigned, so Old Screen is left out. The other
            // two are expected to be listed by name, Alpha before Bravo, whatever order they
            // arrive in.
            _dashboard.Answers["StoreMenuSettings/c1/l1"] = new List<MenuSettings>
            {
                new MenuSettings { Id = "b", MenuName = "Bravo", UseFlexLayout = true },
                new MenuSettings { Id = "a", MenuName = "Alpha", UseFlexLayout = true },
                new MenuSettings { Id = "x", MenuName = "Old Screen" }
            };
            _dashboard.Answers["MenuDesigns/c1/l1"] = new List<MenuDesign>
            {
                new MenuDesign { Id = "d1", MenuDesignName = "Brunch" }, new MenuDesign { Id = "d2", MenuDesignName = "Late" }
            };
            // A single window on one day, from 22:00 to 23:30, which should produce exactly one
            // show time.
            var schedule = new MenuDesignSchedule
            {
                Id = "s1", ScheduleName = "Late Night", MenuDesignStartDateString = "2030-01-05", MenuDesignStartTimeString = "22:00",
                MenuDesignStopDateString = "2030-01-05", MenuDesignStopTimeString = "23:30"
            };
            var viewModel = new MenuDesignScheduleViewModel(_dashboard, _mediator);
            _mediator.NotifyColleagues("selectmenudesignschedule", schedule);
            Assert.Equal(new[] { "Alpha", "Bravo" }, viewModel.AssignedMenus.Select(m => m.MenuName));

            // The menus are ticked in reverse list order, Bravo then Alpha. Each design is set
            // right after its own tick, which checks that designs stay with the menu they were set
            // on and do not follow list position.
            foreach (var menu in viewModel.AssignedMenus.Reverse().ToList())
            {
                viewModel.IsAssignedMenuCheckedCommand.Execute(new RoutedEventArgs { Source = new FrameworkElement { DataContext = menu } });
                menu.ActiveMenuDesign = menu.MenuId == "b" ? "d2" : "d1";
                menu.DefaultMenuDesign = "d1";
            }
            viewModel.GenerateMenuDesignScheduleInstancesCommand.Execute(null);
            // Reopening the posted schedule in a new view model shows that the per-menu designs
            // survive the save.
            var reopened = new MenuDesignScheduleViewModel(_dashboard, _mediator);
            _mediator.NotifyColleagues("selectmenudesignschedule", (MenuDesignSchedule)_dashboard.Posted("MenuDesignSchedule").Single());

            Assert.Equal("d2", reopened.AssignedMenus.Single(m => m.MenuId == "b").ActiveMenuDesign);
            Assert.Equal("d1", reopened.AssignedMenus.Single(m => m.MenuId == "a").ActiveMenuDesign);
            var showTimes = (List<DateTime>)_dashboard.Posted("MenuDesignSchedule/MenuDesignScheduleLog/s1").Single();
            // The start date and time strings are read as local time and posted as UTC, so the
            // expected value is 2030-01-05 22:00 local converted to universal time.
            Assert.Equal(new DateTime(2030, 1, 5, 22, 0, 0, DateTimeKind.Local).ToUniversalTime(), showTimes.Single());
        }

        [Fact]
        public void ImportantNotices_ListSilentMenusAndTheServerAgentAndTheNewestNoticeFirst()
        {
            var store = RestSession.SignIn().StoreLocation;
            // Bar last reported 10 minutes ago and Patio 1 minute ago. Only Bar is expected among
            // the issues, so the silence limit for menus falls between those two ages.
            _dashboard.Answers["StoreMenuSettings/c1/l1"] = new List<MenuSettings>
            {
                new MenuSettings { MenuName = "Bar", LastPhoneHome = DateTime.UtcNow.AddMinutes(-10) },
                new MenuSettings { MenuName = "Patio", LastPhoneHome = DateTime.UtcNow.AddMinutes(-1) }
            };
            // The server-side agent last reported 2 hours and 1 minute ago. It is reported as "POS
            // Communication", and its elapsed time is shown in whole hours as "2 Hours".
            _dashboard.Answers["Agent/c1/l1"] = new Agent { AgentRunsOnServer = true, LastPhoneHome = DateTime.UtcNow.AddHours(-2).AddMinutes(-1) };
            // The notices are given oldest first, and the view model is expected to reverse them
            // by date.
            _dashboard.Answers["Notice/c1/l1"] = new List<Notice>
            {
                new Notice { NoticeTitle = "Old", NoticeDate = new DateTime(2026, 1, 1) },
                new Notice { NoticeTitle = "New", NoticeDate = new DateTime(2026, 6, 1) }
            };
            var viewModel = new ImportantNoticesViewModel(_dashboard, _mediator);

            // Selecting the store is what triggers loading the menus, agent and notices.
            _mediator.NotifyColleagues("selectstore", store);

            Assert.Equal(new[] { "Menu (Bar)", "POS Communication" }, viewModel.IssueDetails.Select(i => i.AppName));
            Assert.Equal("2 Hours", viewModel.IssueDetails[1].TimeSincePhoneHome);
            Assert.True(viewModel.HasAppIssue);
            Assert.Equal(new[] { "New", "Old" }, viewModel.Notices.Select(n => n.NoticeTitle));
        }

        [Fact]
        public void ChangePassword_SendsTheUsersOldAndNewPasswordAndClosesOnlyWhenAccepted()
        {
            var viewModel = new ChangePasswordViewModel(_dashboard, _mediator);
            // Counts only the changes where CloseWindow becomes true, so a reset to false is not
            // counted as a close.
            var closes = 0;
            ((INotifyPropertyChanged)viewModel).PropertyChanged += (s, e) => { if (e.PropertyName == "CloseWindow" && viewModel.CloseWindow) closes++; };
            viewModel.OldPassword = "old";
            viewModel.NewPassword = "new1";
            viewModel.ConfirmPassword = "new2";

            // The confirmation does not match, so nothing is sent to the dashboard.
            viewModel.ChangeCommand.Execute(null);
            Assert.Empty(_dashboard.PasswordChanges);

            viewModel.ConfirmPassword = "new1";
            // The passwords now match and one change is sent, but the dashboard's answer has not
            // yet been set to true, so the window must stay open.
            viewModel.ChangeCommand.Execute(null);
            Assert.Equal(0, closes);
            _dashboard.PasswordChangeAnswer = true;
            viewModel.ChangeCommand.Execute(null);

            // Each recorded change holds company id, user name, old password and new password.
            // Only the matched attempts, two in all, reached the dashboard, and only the accepted
            // one closed the window.
            Assert.Equal(new[] { "c1", "sam", "old", "new1" }, _dashboard.PasswordChanges.Last());
            Assert.Equal(2, _dashboard.PasswordChanges.Count);
            Assert.Equal(1, closes);
        }

        [Fact]
        public void Settings_AFormulaEditedInTheEditorIsSavedWithTheVenue()
        {
            _dashboard.Answers["StoreMenuSettings/c1/l1"] = new List<MenuSettings>();
            _dashboard.Answers["Users/c1"] = new List<User>();
            // Menus and users are answered with empty lists so that the constructor's loads
            // succeed. The third argument is passed as null.
            var settings = new SettingsViewModel(_dashboard, _mediator, null);
            settings.StoreLocation.PricingFormula = "var markup = 3;\nvar surfacedVariables = 'markup,Markup,number';";
            var editor = new UserEditPricingFormulaViewModel(_mediator);
            // The editor is registered on the mediator before the dialog opens. The dialog lambda
            // changes markup to 4 and saves, standing in for the user's edit inside the editor
            // window.
            ShimWindow.Answer = w =>
            {
                editor.SurfacedVariables.Single().Value = 4;
                editor.SaveCommand.Execute(null);
                return true;
            };

            settings.EditKegFormulaCommand.Execute(null);
            settings.SaveCommand.Execute(null);

            var venue = (StoreLocation)_dashboard.Posted("StoreLocation").Single();
            Assert.StartsWith("var markup = 4;", venue.PricingFormula);
            // Only the keg formula was edited, so the bottle formula stays unset on the posted
            // venue.
            Assert.Null(venue.BottlePricingFormula);
        }

        [Fact]
        public void User_PermissionsTickedAreSavedInTheUsersRoleAtThisVenue()
        {
            // The user already has a role at another location, l9. Editing at l1 must add a second
            // role rather than change the existing one.
            var user = new User { Id = "u2", UserName = "kim", UserRoles = new List<UserRole> { new UserRole { LocationId = "l9", CanPrintMenu = true } } };
            _dashboard.Answers["StoreMenuSettings/c1/l1"] = new List<MenuSettings>();
            _dashboard.Answers["Users/c1"] = new List<User> { user };
            var settings = new SettingsViewModel(_dashboard, _mediator, null);
            var editor = new UserViewModel(_dashboard, _mediator);
            ShimWindow.Answer = w =>
            {
                editor.Permissions.Single(p => p.Value == "CanPrintMenu").Selected = true;
                editor.SaveCommand.Execute(null);
                ((UserWindow)w).NewUser.EntityId = editor.User.Id;
                return true;
            };

            settings.SelectedUser = settings.Users.Single();
            settings.EditUserCommand.Execute(null);

            var saved = (User)_dashboard.Posted("User").Single();
            var role = saved.UserRoles.Single(r => r.LocationId == "l1");
            Assert.True(role.CanPrintMenu);
            Assert.False(role.CanManageUsers);
            Assert.Equal("Sam", role.AddedBy);
            // Both roles are present: the untouched l9 role and the new l1 role, stamped as added
            // by Sam, with only the ticked permission set.
            Assert.Equal(2, saved.UserRoles.Count);
            // After the edit the selection still refers to the same user object, not a reloaded
            // copy.
            Assert.Same(user, settings.SelectedUser);
        }

        [Fact]
        public void EventPricingTemplate_TriedOnAKegPricesItAndABottleIsIgnored()
        {
            // The template applies its prices only when the keg type is Sankey. Its one price is a
            // 16-unit Pint at 3.
            var template = new EventPricingTemplate
            {
                EventPricingTemplateName = "Half Off",
                EventPricingFormula = "var prices = JSON.stringify([{ DisplayName: 'Pint', DisplaySize: 16, Price: 3 }]);\nvar applyEventPrices = kegType == 'Sankey';"
            };
            var viewModel = new EventPricingTemplateViewModel(_dashboard, _mediator);
            _mediator.NotifyColleagues("selecteventpricingtemplate", template);
            var picked = Keg("1", 1);
            ((Keg)picked.MenuItemProductDetail).KegType = "Sankey";
            // The lambda reads the `picked` variable each time the dialog opens, so reassigning
            // `picked` below changes which item the next run tries.
            ShimWindow.Answer = w => { ((BeverageListWindow)w).SelectedMenuItem = picked; return true; };

            viewModel.CalculatePricingCommand.Execute(null);
            Assert.True(template.Prices.Count == 1, string.Join("|", MessageBox.Shown));
            // Cost per ounce comes from the keg's price divided by its size: 150 / 1984, about
            // 0.0756.
            Assert.Equal(150 / 1984.0, template.Prices.Single().CostOz, 6);

            // A bottle supply is not a keg, so this run is ignored and the prices from the keg run
            // stay, at a single price of 3.
            picked = new MenuItem { MenuItemDisplayDetail = new MenuItemDisplayDetail(), MenuItemProductDetail = new BottleSupply() };
            viewModel.CalculatePricingCommand.Execute(null);
            Assert.Equal(3, template.Prices.Single().Price);
        }

        [Fact]
        public void Event_TakesItsPricingFromATemplateAndIsSavedWithItsRecurrenceAndTimes()
        {
            _dashboard.Answers["EventPricingTemplates/c1/l1"] = new List<EventPricingTemplate>
            {
                new EventPricingTemplate { EventPricingTemplateName = "Half Off", EventPricingFormula = "var applyEventPrices = true;" }
            };
            // Picks the only template in the selection dialog and confirms.
            ShimWindow.Answer = w =>
            {
                var select = (SelectEventPricingTemplateWindow)w;
                select.SelectedTemplate = select.EventPricingTemplates.Single();
                return true;
            };
            var viewModel = new EventViewModel(_dashboard, _mediator);
            _mediator.NotifyColleagues("selectevent", new Event
            {
                EventName = "Happy Hour", IsHappyHour = true, EventStartDate = new DateTime(2030, 1, 4), EventStartTime = DateTime.Today.AddHours(17)
            });

            viewModel.UsePricingTemplateCommand.Execute(null);
            viewModel.RecurrencePatternCommand.Execute("Weekly");
            // The weekday is passed as its list entry, not as a name, so exactly Friday is
            // expected in OnDays.
            viewModel.WeekdayCheckedCommand.Execute(viewModel.WeekdayList.Single(d => d.Value == "Friday"));
            viewModel.RecurrenceRangeCommand.Execute("NoEndDate");
            viewModel.SaveCommand.Execute(null);

            var saved = (Event)_dashboard.Posted("Event").Single();
            Assert.Equal("Half Off", saved.EventPricingTemplateName);
            Assert.Equal("var applyEventPrices = true;", saved.EventPricingFormula);
            Assert.Equal("Weekly", saved.RecurrencePattern);
            Assert.Equal(new[] { "Friday" }, saved.OnDays);
            Assert.True(saved.NoEndDate);
            Assert.Equal("Sam", saved.UpdatedByName);
            Assert.Equal("2030-01-04", saved.EventStartDateString);
            // The start time string is parsed back to confirm that the 17:00 hour survived; its
            // exact format is not checked.
            Assert.Equal(17, DateTime.Parse(saved.EventStartTimeString).Hour);
        }

        [Fact]
        public void MultiItem_SavesItsTapsInTheirRows()
        {
            var viewModel = new MultiItemViewModel(_dashboard, _mediator);
            // Each tap id becomes a row in TapList, in order, so editing row 1 replaces t2.
            _mediator.NotifyColleagues("selectmultiitem", new MultiItem { MultiItemName = "Flight", TapOrMenuIds = new List<string> { "t1", "t2" } });

            // Editing a row's Term changes the saved list at that position only.
            viewModel.TapList[1].Term = "t3";
            viewModel.SaveCommand.Execute(null);

            var saved = (MultiItem)_dashboard.Posted("MultiItem").Single();
            Assert.Equal(new[] { "t1", "t3" }, saved.TapOrMenuIds);
            Assert.Equal("Sam", saved.UpdatedBy);
        }

        [Fact]
        public void AgentErrorLog_ListsTheVenuesErrorsNewestFirst()
        {
            var older = new AgentErrorLog { ErrorDateTime = new DateTime(2026, 3, 1) };
            var newer = new AgentErrorLog { ErrorDateTime = new DateTime(2026, 3, 2) };
            _dashboard.Answers["AgentErrors/c1/l1"] = new List<AgentErrorLog> { older, newer };
            var viewModel = new AgentErrorLogViewModel(_dashboard, _mediator);

            _mediator.NotifyColleagues("getagenterrorlogs");

            // The logs are answered oldest first and expected newest first. Loading is also
            // expected to be finished once the list is filled.
            Assert.Equal(new[] { newer, older }, viewModel.AgentErrorLogs);
            Assert.False(viewModel.IsLoadingLogs);
        }

        [Fact]
        public void MenuPageImage_KeepsEachMenusPageAndUploadsUnderItsId()
        {
            _dashboard.Answers["StoreMenuSettings/c1/l1"] = new List<MenuSettings>
            {
                new MenuSettings { Id = "a", MenuName = "Alpha", UseFlexLayout = true },
                new MenuSettings { Id = "b", MenuName = "Bravo", UseFlexLayout = true }
            };
            // The two lists pair up by position: menu "a" is shown on page 2.
            var image = new MenuPageImage { Id = "i9", ImageName = "Brunch", MenusToDisplayOn = new List<string> { "a" }, MenuPageToDisplayOn = new List<int> { 2 } };
            // The upload dialog is given a file name, and its extension is expected in the
            // uploaded image's address.
            ShimWindow.Answer = w => { ((UploadImageControl)w).imageFileName.Text = "brunch.png"; return true; };
            var viewModel = new MenuPageImageViewModel(_dashboard, _mediator);
            _mediator.NotifyColleagues("selectadimage", image);
            var bravo = viewModel.AssignedMenus.Single(m => m.MenuId == "b");
            Assert.Equal(2, viewModel.AssignedMenus.Single(m => m.MenuId == "a").PageNumber);

            // Ticking Bravo and then setting its page adds a second pair, "b" on page 3, after the
            // existing "a" on page 2.
            viewModel.IsAssignedMenuCheckedCommand.Execute(new RoutedEventArgs { Source = new FrameworkElement { DataContext = bravo } });
            bravo.PageNumber = 3;
            viewModel.ChangeMenuPageImageCommand.Execute(null);
            viewModel.SaveCommand.Execute(null);

            var saved = (MenuPageImage)_dashboard.Posted("MenuPageImage").Single();
            Assert.Equal(new[] { "a", "b" }, saved.MenusToDisplayOn);
            Assert.Equal(new[] { 2, 3 }, saved.MenuPageToDisplayOn);
            // The image is stored under the image's own id, i9, with the uploaded file's .png
            // extension.
            Assert.Equal("https://s3.example/selnoniamenupageimages/i9.png", saved.ImageUrl);
        }

        [Fact]
        public void WebsitePage_AddressNamesTheVenueAndPageAndANewPageIsStamped()
        {
            var viewModel = new DesignWebsitePageViewModel(_dashboard, _mediator);
            // Opening a page with an id makes the copied address carry the company, location and
            // page ids as query parameters.
            _mediator.NotifyColleagues("selectwebitepage", new WebSite { Id = "w1", SiteName = "Tap List" });
            viewModel.CopyUrlCommand.Execute(null);
            Assert.Equal("https://fbpage.selnonia.example/?companyID=c1&locationID=l1&templateID=w1", ClipboardHelper.Text);

            // A page without an id is treated as new, so saving stamps both AddedBy and UpdatedBy
            // with the signed-in user's name.
            _mediator.NotifyColleagues("selectwebitepage", new WebSite { SiteName = "(New Site Page)" });
            viewModel.SaveCommand.Execute(null);

            var saved = (WebSite)_dashboard.Posted("WebSite").Single();
            Assert.Equal("Sam", saved.AddedBy);
            Assert.Equal("Sam", saved.UpdatedBy);
        }

        [Fact]
        public async System.Threading.Tasks.Task Event_DatesAreTheMenusUpcomingEntriesOfThisEventAndOneOpensForEditing()
        {
            var store = RestSession.SignIn().StoreLocation;
            store.CompanyId = "company1";
            store.LocationId = "location1";
            using var standIn = new StandInServer();
            var dashboard = standIn.As<IDashboardService>();
            // A second menu at the venue lists the same dates.
            standIn.Service.CallDashboardPostMethodSync("MenuSetting", new MenuSettings { CompanyId = "company1", LocationId = "location1", MenuName = "Patio" });
            // A daily event from tomorrow to the day after next, 19:00 to 21:00, should give three
            // entries of two hours each.
            var tomorrow = DateTime.Today.AddDays(1);
            var editor = new EventViewModel(dashboard, _mediator);
            _mediator.NotifyColleagues("selectevent", new Event
            {
                EventName = "Trivia", CompanyId = "company1", Locations = new Dictionary<string, string> { { "location1", "Downtown" } },
                EventStartDate = tomorrow, EventStartTime = tomorrow.AddHours(19), EventStopDate = tomorrow, EventStopTime = tomorrow.AddHours(21),
                Recurring = true, RecurrencePattern = "Daily", RecurrenceRange = "EndByDate", EndByDate = tomorrow.AddDays(2)
            });
            // Any message box shown during the save would mean a failed save, so the list is
            // cleared first and must stay empty.
            MessageBox.Shown.Clear();
            editor.SaveCommand.Execute(null);
            Assert.True(MessageBox.Shown.Count == 0, string.Join("|", MessageBox.Shown));

            List<Event> events = null;
            // The saved event is read back so the second view model opens it exactly as the server
            // stored it.
            standIn.Service.CallDashboardGetMethodSync("Events/company1/location1", typeof(List<Event>), o => events = (List<Event>)o);
            var viewModel = new EventViewModel(dashboard, _mediator);
            // Each menu's dates arrive in their own completed call; the program runs those one at
            // a time on its UI thread.
            MenuElementTests.Build(() => { _mediator.NotifyColleagues("selectevent", events.Single()); return viewModel; },
                new MenuElementTests.OneAtATimeContext());

            // The entries arrive from asynchronous calls, so the test polls until three are
            // listed. Two menus list the same dates, and the count of three shows that the
            // duplicates are merged.
            await LocalListener.Eventually(() => viewModel.EventInstances.Count == 3);
            // The entries are stored in UTC and compared in local time, at 19:00 on each of the
            // three days.
            Assert.Equal(new[] { 0, 1, 2 }.Select(d => tomorrow.AddDays(d).AddHours(19)), viewModel.EventInstances.Select(ei => ei.GoActiveDate.ToLocalTime()));
            Assert.All(viewModel.EventInstances, ei => Assert.Equal(TimeSpan.FromHours(2), ei.GoInactiveDate - ei.GoActiveDate));
            viewModel.CurrentEventInstance = viewModel.EventInstances[1];
            // Opening the second entry should send that same entry, matched by id, to the listener
            // for editing.
            viewModel.EventInstanceCommand.Execute(null);
            Assert.Equal(viewModel.EventInstances[1].Id, _listener.EventInstance.Id);
        }
    }
}
