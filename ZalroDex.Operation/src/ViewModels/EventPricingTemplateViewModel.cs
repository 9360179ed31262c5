/*
 * Edits a single event pricing template. The template arrives through a mediator message, the user
 * can try its script pricing formula against a chosen keg, and the template is saved through the
 * dashboard service. CalculatePricing runs the formula in a JavaScript engine with the keg's
 * fields as globals, then reads back a prices value and an applyEventPrices flag.
 * SaveEventPricingTemplate posts the template; for a new one, it fetches the location's templates
 * and copies back the Id of the one with the same name. Both commands read
 * CurrentEventPricingTemplate, so the mediator message must arrive before either runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ZalroDex.Common.Models;
using ZalroDex.Operation.Views;
using ZalroDex.Services.ServiceInterfaces;
using Jint;
using log4net;
using log4net.Config;
using Newtonsoft.Json;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("EventPricingTemplateViewModel")]
    public class EventPricingTemplateViewModel : NotifyPropertyChangedBase
    {
        #region Fields and Constructors
        private static readonly ILog Log = LogManager.GetLogger(typeof (EventPricingTemplateViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly string _companyId;
        private readonly string _locationId;
        private readonly string _userName;
        private EventPricingTemplate _currentEventPricingTemplate;

        [System.ComponentModel.Composition.ImportingConstructor]
        public EventPricingTemplateViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // Configures log4net from a file path relative to the working directory, and does so
            // again for each new instance.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;
            _mediator = mediator;

            // Registration lets the mediator deliver messages to methods marked with
            // MediatorMessageSink, such as GotoEventPricingTemplate below.
            _mediator.Register(this);

            // Company, location and user name are read once here, so this instance does not see
            // later changes to the local state.
            var currentLocalState = LocalState.CurrentLocalState.GetCurrentLocalState();
            _companyId = currentLocalState.StoreLocation.CompanyId;
            _locationId = currentLocalState.StoreLocation.LocationId;
            _userName = currentLocalState.CurrentUser.DisplayName;

            // Save always asks to close the window; the save method cancels the close when saving
            // fails.
            SaveCommand = new DelegateCommand(() => SaveEventPricingTemplate(true));
            CalculatePricingCommand = new DelegateCommand(CalculatePricing);
            Glassware = new Glassware();
        }
        #endregion

        #region Properties
        public DelegateCommand SaveCommand { get; set; }
        public DelegateCommand CalculatePricingCommand { get; set; }

        public EventPricingTemplate CurrentEventPricingTemplate
        {
            get { return _currentEventPricingTemplate; }
            set
            {
                _currentEventPricingTemplate = value;
                OnPropertyChanged(() => CurrentEventPricingTemplate);
            }
        }

        public Glassware Glassware { get; private set; }

        private bool _closeWindow;
        public bool CloseWindow
        {
            get { return _closeWindow; }
            set
            {
                _closeWindow = value;
                OnPropertyChanged(() => CloseWindow);
            }
        }
        #endregion

        #region Methods
        [MediatorMessageSink("selecteventpricingtemplate", ParameterType = typeof(EventPricingTemplate))]
        public void GotoEventPricingTemplate(EventPricingTemplate thisEventPricingTemplate)
        {
            CurrentEventPricingTemplate = thisEventPricingTemplate;
        }

        private void CalculatePricing()
        {
            var beverageListWindow = new BeverageListWindow();
            beverageListWindow.ShowDialog();
            // Only a keg can be tried: the formula reads keg fields.
            if (beverageListWindow.DialogResult == true && beverageListWindow.SelectedMenuItem.MenuItemProductDetail is Keg keg)
            {

                // A null or empty formula only shows a message and leaves the template's prices as
                // they were.
                if (string.IsNullOrEmpty(CurrentEventPricingTemplate.EventPricingFormula))
                {
                    MessageBox.Show("A Pricing Formula needs to be created.");
                }
                else
                {
                    try
                    {
                        // Members of beverage are bound at run time, so a missing member throws,
                        // and the outer catch reports it as a formula error.
                        dynamic beverage = keg.Beverage;

                        var engine = new Engine();
                        // A null beverage type reaches the script as "Beer", but the Wine check
                        // below reads keg.BeverageType itself, so a null type never gets wineType.
                        engine.SetValue("beverageType", keg.BeverageType ?? "Beer");
                        engine.SetValue("beverageName", beverage.BeverageName);
                        engine.SetValue("beverageProducer", beverage.FullProducerList);
                        engine.SetValue("beverageCategory", keg.BeverageCategory);
                        engine.SetValue("beverageLocation", beverage.BeverageProducer.Location ?? "");
                        engine.SetValue("beverageStyle", beverage.FullStyleName);
                        // This replaces the beverageName set above, so scripts see the full
                        // beverage name.
                        engine.SetValue("beverageName", keg.FullBeverageName);
                        engine.SetValue("kegPrice", keg.KegPrice);
                        engine.SetValue("totalOunces", keg.KegSize);
                        engine.SetValue("kegType", keg.KegType);
                        engine.SetValue("tapNumber", beverageListWindow.SelectedMenuItem.MenuItemDisplayDetail.DisplayName);
                        engine.SetValue("tapGroup", beverageListWindow.SelectedMenuItem.MenuItemDisplayDetail.DisplayGroup);
                        // abv is optional: if reading it throws, the script simply runs without an
                        // abv value.
                        try
                        {
                            engine.SetValue("abv", beverage.Abv);
                        }
                        catch (Exception)
                        {

                        }

                        if (keg.BeverageType == "Wine")
                        {
                            engine.SetValue("wineType", beverage.Type ?? "");
                        }

                        // The script gets the keg's existing prices as an array, so a formula can
                        // build on them.
                        engine.SetValue("currentPrices", keg.Prices.ToArray());

                        // The formula must leave two globals behind: prices, whose string form is
                        // parsed as a JSON list of ItemPrice, and applyEventPrices, read as a
                        // boolean. Any error in the script or in reading these goes to the warning
                        // below.
                        engine.Execute(CurrentEventPricingTemplate.EventPricingFormula);

                        var pricesScript = Convert.ToString(engine.GetValue("prices"));
                        var applyEventPrices = engine.GetValue("applyEventPrices").AsBoolean();

                        if (applyEventPrices)
                        {
                            var priceList = JsonConvert.DeserializeObject<List<ItemPrice>>(pricesScript);
                            // Cost per ounce is keg price over keg size. For example, 150 over
                            // 1984 ounces gives about 0.0756. A zero size or a missing price gives
                            // NaN instead of dividing.
                            foreach (var itemPrice in priceList)
                                itemPrice.CostOz = (keg.KegSize > 0) && (keg.KegPrice != null)
                                    ? keg.KegPrice.Value / keg.KegSize
                                    : Double.NaN;
                            CurrentEventPricingTemplate.Prices = priceList;
                        }
                        else
                        {
                            // When the script declines to apply event prices, the template's price
                            // list is emptied rather than left as it was.
                            CurrentEventPricingTemplate.Prices = new List<ItemPrice>();
                        }
                        // Bound views re-read the template, because Prices was replaced on the
                        // same object.
                        OnPropertyChanged(() => CurrentEventPricingTemplate);
                    }
                    catch (Exception exc)
                    {
                        MessageBox.Show("There is an Error in Pricing Formula" + exc.Message, "Warning",
                            MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
        }

        private void SaveEventPricingTemplate(bool closeWindow)
        {
            try
            {
                // The wait cursor is cleared in the finally block, whether the save succeeds or
                // fails.
                Mouse.OverrideCursor = Cursors.Wait;

                // The template is stamped before posting, so the stored copy carries the update
                // time and the user.
                CurrentEventPricingTemplate.LastUpdated = DateTime.Now;
                CurrentEventPricingTemplate.UpdatedByName = _userName;

                _dashboardService.CallDashboardPostMethodSync("EventPricingTemplate", CurrentEventPricingTemplate);
                OnPropertyChanged(() => CurrentEventPricingTemplate);

                // A null Id marks a template that has not been saved before. Its Id is found by
                // matching the name, so when names repeat, the first match wins.
                if (CurrentEventPricingTemplate.Id == null)
                {
                    _dashboardService.CallDashboardGetMethodSync(string.Format("EventPricingTemplates/{0}/{1}", _companyId, _locationId),
                        typeof (IEnumerable<EventPricingTemplate>), o => SetEventPricingTemplates((IEnumerable<EventPricingTemplate>) o));
                }
            }
            catch (Exception exception)
            {
                Log.Error("Error Saving Event Pricing Template", exception);
                MessageBox.Show("Error Saving Event Pricing Template: " + exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                // On failure the window stays open, so the user's edits are not lost.
                closeWindow = false;
            }
            finally
            {
                Mouse.OverrideCursor = null;
                if (closeWindow)
                {
                    // The flag is set to true and then back to false, so every later save raises a
                    // change to true again.
                    CloseWindow = true; CloseWindow = false;
                }
            }
        }

        private void SetEventPricingTemplates(IEnumerable<EventPricingTemplate> eventPricingTemplates)
        {
            var thisEventPricingTemplate = eventPricingTemplates.FirstOrDefault(e => e.EventPricingTemplateName == CurrentEventPricingTemplate.EventPricingTemplateName);
            if (thisEventPricingTemplate != null)
            {
                CurrentEventPricingTemplate.Id = thisEventPricingTemplate.Id;
                // The window hands the new Id to the list, which selects the saved template.
                OnPropertyChanged(() => CurrentEventPricingTemplate);
            }
        }
        #endregion
    }
}
