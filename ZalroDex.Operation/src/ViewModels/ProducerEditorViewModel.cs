/*
 * Holds the editing and saving logic shared by the producer editors. A subclass passes in a
 * property name, which is used both for change notification and as the post route, and supplies
 * the name field through Name. Edit loads a producer and enables saving, and SetProducerList
 * stores the list used to check for duplicate names. Save does nothing until that list has
 * arrived; after that it validates the name, stamps the editor's details, posts synchronously and
 * then announces the saved producer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using log4net;
using log4net.Config;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Services.ServiceInterfaces;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// What the brewery, hard seltzer maker and kura editors share. A subclass names the producer's
    /// property and sinks its own "selectbeverageproducer..." message into Edit; the list for the
    /// duplicate-name check arrives through "selectbeverageproducerlist". A save is announced
    /// through "updatebeverageproducer".
    /// </summary>
    public abstract class ProducerEditorViewModel<TProducer> : NotifyPropertyChangedBase where TProducer : BeverageProducer
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ProducerEditorViewModel<TProducer>));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private readonly string _propertyName;
        private readonly string _caption;
        private List<BeverageProducer> _producers;
        private TProducer _producer;
        private bool _canSave;

        /// <param name="propertyName">The subclass's property for the producer, also the save route.</param>
        /// <param name="caption">The producer type as the messages show it.</param>
        protected ProducerEditorViewModel(IDashboardService dashboardService, IMediator mediator, string propertyName, string caption)
        {
            // The relative path is resolved against the process's current working directory.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;
            _dashboardService.IsAdminMode = true;
            _mediator = mediator;
            // Registration lets the mediator deliver "selectbeverageproducerlist" and the
            // subclass's own sink messages to this instance.
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
            _propertyName = propertyName;
            _caption = caption;
        }

        /// <summary>
        /// The producer edited, shown as the subclass's property.
        /// </summary>
        protected TProducer Edited
        {
            get { return _producer; }
            set
            {
                _producer = value;
                // The notification names the subclass's property, so bindings to that property
                // refresh.
                OnPropertyChanged(_propertyName);
            }
        }

        /// <summary>
        /// The type's own name field of the producer.
        /// </summary>
        protected abstract string Name { get; set; }

        public bool CanSave
        {
            get { return _canSave; }
            set
            {
                _canSave = value;
                OnPropertyChanged(() => CanSave);
            }
        }

        protected void Edit(TProducer producer)
        {
            Edited = producer;
            CanSave = true;
        }

        [MediatorMessageSink("selectbeverageproducerlist", ParameterType = typeof(List<BeverageProducer>))]
        public void SetProducerList(List<BeverageProducer> beverageProducers)
        {
            _producers = beverageProducers;
        }

        protected void Save()
        {
            // With no list yet, Save returns silently: no message is shown and nothing is posted.
            if (_producers == null) return;

            // The duplicate check runs only for new producers, those with an empty Id. Both names
            // are lowercased, but only the entered name is trimmed: " Acme " matches a stored
            // "acme", yet a stored "Acme " does not match "Acme".
            if (string.IsNullOrEmpty(Edited.Id) && !string.IsNullOrWhiteSpace(Name) &&
                _producers.Any(p => p.ProducerName != null && p.ProducerName.ToLowerInvariant() == Name.ToLowerInvariant().Trim()))
            {
                MessageBox.Show($"A {_caption} with that name already exists", _caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // A blank or whitespace name saves nothing and shows no message.
            if (!string.IsNullOrWhiteSpace(Name))
            {
                // Nothing here sets CanSave back to true, so saving again needs another Edit.
                CanSave = false;

                // For example, "brewco" becomes "@brewco", and "@brewco" is left as it is.
                if (!string.IsNullOrEmpty(Edited.TwitterName) && !Edited.TwitterName.StartsWith("@"))
                    Edited.TwitterName = "@" + Edited.TwitterName;

                Name = Name.Trim();
                Edited.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                Edited.UpdatedById = _currentLocalState.CurrentUser.Id;
                Edited.DateUpdated = DateTime.Now;

                // The post is synchronous, so the notifications below run only after the call
                // returns.
                _dashboardService.CallDashboardPostMethodSync(_propertyName, Edited);
                OnPropertyChanged(_propertyName);
                _mediator.NotifyColleagues("updatebeverageproducer", Edited);
            }
        }
    }
}
