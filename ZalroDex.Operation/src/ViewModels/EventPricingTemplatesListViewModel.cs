/*
 * Drives the list of event pricing templates for the current store. The mediator message
 * "geteventpricingtemplatelist" loads them from the dashboard service, and commands add, edit or
 * delete entries. Store identifiers are read from CurrentLocalState at load time and cached in
 * fields, so new templates get the company and location of the last load. Adding and editing send
 * a template to EventPricingTemplateWindow through the "selecteventpricingtemplate" message and
 * show the window modally. On a true result they reload the list and reselect the saved template
 * by Id. Deleting asks for confirmation, calls the delete endpoint only for templates that have an
 * Id, then removes the entry from the bound collection.
 */
using ZalroDex.Common.Models;
using ZalroDex.Operation.Views;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using ZalroDex.Operation.LocalState;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using ZalroDex.Services.ServiceInterfaces;
using System.IO;
using log4net;
using log4net.Config;
using System.Windows;
namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("EventPricingTemplatesListViewModel")]
    public class EventPricingTemplatesListViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(EventPricingTemplateViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        /// <summary>
        /// These four fields start null and only GetEventPricingTemplates fills them, so a command
        /// run before the first load sees nulls.
        /// </summary>
        private string _companyId = null;
        private string _locationId = null;
        private string _storeName = null;
        private string _storeTimeZone = null;

        [ImportingConstructor]
        public EventPricingTemplatesListViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // Loads log4net settings from a path that resolves against the process's current
            // directory, and does so again on every construction.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            // Registration lets the mediator call this instance's MediatorMessageSink methods by
            // message name.
            _mediator.Register(this);

            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            NewEventPricingTemplateCommand = new DelegateCommand(NewEventPricingTemplate);
            EventPricingTemplateDetailCommand = new DelegateCommand(EditEventPricingTemplate);
            DeleteEventPricingTemplateCommand = new DelegateCommand(DeleteEventPricingTemplate);
        }

        public DelegateCommand NewEventPricingTemplateCommand { get; set; }
        public DelegateCommand DeleteEventPricingTemplateCommand { get; set; }
        public DelegateCommand EventPricingTemplateDetailCommand { get; set; }

        private EventPricingTemplate _currentEventPricingTemplate;
        /// <summary>
        /// Bound to the selected row. The edit and delete commands act on it and do nothing while
        /// it is null.
        /// </summary>
        public EventPricingTemplate CurrentEventPricingTemplate
        {
            get { return _currentEventPricingTemplate; }
            set
            {
                _currentEventPricingTemplate = value;
                OnPropertyChanged(() => CurrentEventPricingTemplate);
            }
        }

        private ObservableCollection<EventPricingTemplate> _eventPricingTemplates;
        public ObservableCollection<EventPricingTemplate> EventPricingTemplates
        {
            get { return _eventPricingTemplates; }
            set
            {
                _eventPricingTemplates = value;
                OnPropertyChanged(() => EventPricingTemplates);
            }
        }

        private bool _isLoadingEventPricingTemplates;

        public bool IsLoadingEventPricingTemplates
        {
            get { return _isLoadingEventPricingTemplates; }
            set
            {
                _isLoadingEventPricingTemplates = value;
                OnPropertyChanged(() => IsLoadingEventPricingTemplates);
            }
        }

        [MediatorMessageSink("geteventpricingtemplatelist")]
        public void GetEventPricingTemplates()
        {
            // Set before the request. SetEventPricingTemplates clears it when the callback
            // delivers data.
            IsLoadingEventPricingTemplates = true;

            _companyId = _currentLocalState.StoreLocation.CompanyId;
            _locationId = _currentLocalState.StoreLocation.LocationId;
            _storeName = _currentLocalState.StoreLocation.StoreName;
            _storeTimeZone = _currentLocalState.StoreLocation.TimeZone;

            // The route is EventPricingTemplates/{companyId}/{locationId}, so company "c1" and
            // location "l7" give "EventPricingTemplates/c1/l7". The untyped result is cast back to
            // IEnumerable<EventPricingTemplate> in the callback.
            _dashboardService.CallDashboardGetMethodSync(string.Format("EventPricingTemplates/{0}/{1}",
                        _companyId, _locationId), typeof(IEnumerable<EventPricingTemplate>), o => SetEventPricingTemplates((IEnumerable<EventPricingTemplate>)o));
        }

        private void SetEventPricingTemplates(IEnumerable<EventPricingTemplate> eventPricingTemplates)
        {
            // The whole collection is replaced rather than updated. Bindings pick up the new list
            // through the EventPricingTemplates change notification.
            EventPricingTemplates = new ObservableCollection<EventPricingTemplate>(eventPricingTemplates);
            IsLoadingEventPricingTemplates = false;
        }

        private void NewEventPricingTemplate()
        {
            // A null _locationId used as the Locations key makes the Dictionary initializer throw
            // ArgumentNullException, so this needs a prior load.
            var newEventPricingTemplate = new EventPricingTemplate
            {
                CompanyId = _companyId, 
                EventPricingTemplateName = "(New Event Pricing Template)",
                Locations = new Dictionary<string, string>
                            {
                                { _locationId, _storeName }
                            },
                IsGlobal = false
            };

            var eventPricingTemplateWindow = new EventPricingTemplateWindow();
            // ShowDialog blocks until the window closes, so the template has to be sent to the
            // message's listeners before the window opens.
            _mediator.NotifyColleagues<EventPricingTemplate>("selecteventpricingtemplate", newEventPricingTemplate);
            var result = eventPricingTemplateWindow.ShowDialog();

            // ShowDialog returns bool?, and a false or null result leaves the list and the
            // selection untouched.
            if (result == true)
            {
                // The list is reloaded before the lookup. SingleOrDefault gives null when nothing
                // matches and throws if two entries share the Id.
                GetEventPricingTemplates();
                CurrentEventPricingTemplate =
                        EventPricingTemplates.SingleOrDefault(e => e.Id == eventPricingTemplateWindow.NewEventPricingTemplate.EntityId);
            }
        }

        

        private void EditEventPricingTemplate()
        {
            if (CurrentEventPricingTemplate != null)
            {
                var eventPricingTemplateWindow = new EventPricingTemplateWindow();
                _mediator.NotifyColleagues<EventPricingTemplate>("selecteventpricingtemplate", CurrentEventPricingTemplate);
                var result = eventPricingTemplateWindow.ShowDialog();

                if (result == true)
                {
                    GetEventPricingTemplates();
                    // The selection is looked up again by the Id the window reports, because the
                    // reload has replaced the collection the old selection came from.
                    CurrentEventPricingTemplate =
                        EventPricingTemplates.SingleOrDefault(u => u.Id == eventPricingTemplateWindow.NewEventPricingTemplate.EntityId);
                }
            }
        }

        private void DeleteEventPricingTemplate()
        {
            if (CurrentEventPricingTemplate != null && MessageBox.Show("Are you sure you want to delete this event pricing template?", "Delete Event Pricing Template", MessageBoxButton.YesNo, MessageBoxImage.Question) == 
                MessageBoxResult.Yes)
            {
                // A template with no Id has nothing to delete on the server, so only its
                // collection entry is removed.
                if (!string.IsNullOrEmpty(CurrentEventPricingTemplate.Id))
                {
                    _dashboardService.CallDashboardDeleteMethod($"EventPricingTemplate/{CurrentEventPricingTemplate.Id}");
                }
                // Removal happens whatever the delete call does, since its outcome is not checked
                // here.
                EventPricingTemplates.Remove(CurrentEventPricingTemplate);
            }
        }
    }
}
