/*
 * Edits one mead style for a WPF view. It loads all mead styles from the dashboard service through
 * a callback, and receives the style to edit through the mediator message "selectbeveragestyle".
 * GotoStyle fills ParentStyleList, which SaveStyle reads, so a style must be selected before
 * saving. SaveStyle requires at least one parent and a unique trimmed name, and it rejects cycles
 * and redundant parents by walking the loaded Styles list. It then posts the style and broadcasts
 * "updatebeveragestyle".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using ZalroDex.Common.Models.MeadModels;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using ZalroDex.Operation.LocalState;
using ZalroDex.Services.ServiceInterfaces;
using System.Collections.ObjectModel;
using ZalroDex.Operation.Controls;
using ZalroDex.Operation.Models;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using log4net;
using System.IO;
using log4net.Config;
using ZalroDex.Common;

namespace ZalroDex.Operation.ViewModels.MeadViewModels
{
    [ExportViewModel("MeadStyleViewModel")]
    public class MeadStyleViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(MeadStyleViewModel));
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private MeadStyle _meadStyle;
        private ObservableCollection<MeadStyle> _styles;
        private readonly SRMColors _srmColors = new SRMColors();

        [ImportingConstructor]
        public MeadStyleViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // Reads the log4net configuration from a file path resolved against the process
            // working directory, on every construction.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            EditCultureSpecificNameCommand = new DelegateCommand(EditCultureSpecificName);
            SaveCommand = new DelegateCommand(SaveStyle);
            _dashboardService = dashboardService;
            _mediator = mediator;

            // Registration lets the mediator deliver "selectbeveragestyle" messages to GotoStyle.
            _mediator.Register(this);

            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            // An empty style gives the SRM setter and the commands an object to work on before any
            // selection. ParentStyleList stays null until GotoStyle runs.
            Style = new MeadStyle();
            StyleColors = new StyleColors();

            // The load completes through a callback, and Styles is null until SetMeadStyles runs.
            // The duplicate-name and ancestor checks in SaveStyle read Styles.
            GetStyles();
        }

        public DelegateCommand EditCultureSpecificNameCommand { get; set; }
        public DelegateCommand SaveCommand { get; set; }

        public MeadStyle Style
        {
            get { return _meadStyle; }
            set 
            { 
                _meadStyle = value;
                OnPropertyChanged(() => Style);
            }
        }

        public ObservableCollection<MeadStyle> Styles
        {
            get { return _styles; }
            set
            {
                _styles = value;
                OnPropertyChanged(() => Styles);
            }
        }

        private ObservableCollection<StyleListItem> _parentStyleList;
        public ObservableCollection<StyleListItem> ParentStyleList
        {
            get { return _parentStyleList; }
            set
            {
                _parentStyleList = value;
                OnPropertyChanged(() => ParentStyleList);
            }
        }

        /// <summary>
        /// One parent slot of the edited style. SaveStyle keeps the StyleId of each row that is not
        /// empty.
        /// </summary>
        public class StyleListItem
        {
            public string StyleId { get; set; }
        }

        private int _srm;
        public int SRM
        {
            get { return _srm; }
            set
            {
                _srm = value;
                OnPropertyChanged(() => SRM);
                // The colour is looked up from the SRM value and written into Style. Style is then
                // raised again so bindings on its colour refresh.
                Style.Color = _srmColors[_srm];
                OnPropertyChanged(() => Style);
            }
        }

        private bool _loadingMeadStyles;
        public bool LoadingMeadStyles
        {
            get { return _loadingMeadStyles; }
            set
            {
                _loadingMeadStyles = value;
                OnPropertyChanged(() => LoadingMeadStyles);
            }
        }

        private bool _canSave;
        public bool CanSave
        {
            get { return _canSave; }
            set
            {
                _canSave = value;
                OnPropertyChanged(() => CanSave);
            }
        }
        
        public StyleColors StyleColors { get; private set; }

        private void EditCultureSpecificName()
        {
            var cultures = new ObservableCollection<CultureSpecificValue>();
            foreach (var culture in Style.CultureSpecificStyleNames)
            {
                cultures.Add(new CultureSpecificValue()
                {
                    Culture = culture.Key,
                    Value = culture.Value
                });
            }

            // If the store's override culture has no entry yet, an empty row is added for it so
            // the dialog offers it. Empty rows are dropped again after the dialog closes.
            if (!string.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride) &&
                cultures.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
            {
                cultures.Add(new CultureSpecificValue()
                {
                    Culture = _currentLocalState.StoreLocation.DefaultCultureOverride,
                    Value = string.Empty
                });
            }

            var cw = new CultureSpecificNameWindow()
            {
                DefaultName = Style.StyleName,
                CultureSpecificNames = cultures
            };

            // ShowDialog returns a nullable bool. Only an explicit true applies the edits; false
            // or null leaves the names unchanged.
            var result = cw.ShowDialog();
            if (result == true)
            {
                // Rows with an empty culture or value are discarded. When two rows share a
                // culture, the last one is kept.
                Style.CultureSpecificStyleNames = cw.CultureSpecificNames.Where(cs => !string.IsNullOrEmpty(cs.Culture) && !string.IsNullOrEmpty(cs.Value)).GroupBy(cs => cs.Culture).ToDictionary(g => g.Key, g => g.Last().Value);
            }
        }

        public void SaveStyle()
        {
            // Distinct compares StyleListItem instances by reference, since the class defines no
            // equality, so two rows holding the same id both reach ParentIds.
            Style.ParentIds = ParentStyleList.Distinct().Where(ps => !string.IsNullOrEmpty(ps.StyleId)).Select(ps => ps.StyleId).ToList();

            // For example, rows "", "A" give ["A"], while rows that are all empty give a count of
            // 0, which shows the message and stops.
            if (Style.ParentIds.Count == 0)
            {
                MessageBox.Show("A style must have at least one parent style.", "Mead Styles", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // The comparison is trimmed and case-sensitive. The edited style's own entry is
            // skipped by its Id.
            if (Styles.Any(s => s.StyleName.Trim() == Style.StyleName.Trim() && s.Id != Style.Id))
            {
                MessageBox.Show("This style already exists.", "Mead Styles", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // If A's parent is X and X picks A, then A's ancestors contain X and the cycle message
            // shows. If X picks [B, C] and B's parent is C, then B's ancestors contain C, which is
            // also picked, so the redundancy message shows.
            foreach (var parentId in Style.ParentIds)
            {
                var ancestorList = GetStyleAncestorList(parentId);
                if (parentId == Style.Id || ancestorList.Contains(Style.Id))
                {
                    MessageBox.Show("A style cannot be its own parent or ancestor.", "Mead Styles", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                if (ancestorList.Any(pa => Style.ParentIds.Any(s => s == pa)))
                {
                    MessageBox.Show("This style contains redundent parent styles", "Mead Styles", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }

            // A blank or whitespace-only name ends the save with no message. CanSave is cleared
            // only when a post is attempted, and only GotoStyle sets it again.
            if (!string.IsNullOrEmpty(Style.StyleName.Trim()))
            {
                CanSave = false;

                Style.StyleName = Style.StyleName.Trim();
                Style.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                Style.UpdatedById = _currentLocalState.CurrentUser.Id;
                Style.DateUpdated = DateTime.Now;

                // The post is synchronous, so the notification below is sent only after the call
                // returns.
                _dashboardService.CallDashboardPostMethodSync("MeadStyle", Style);

                OnPropertyChanged(() => Style);
                _mediator.NotifyColleagues("updatebeveragestyle", Style);
            }
        }

        private void GetStyles()
        {
            LoadingMeadStyles = true;

            // The callback gets an object, and the dynamic argument binds to SetMeadStyles at run
            // time. A result that is not an IEnumerable<MeadStyle> makes the runtime binder throw.
            _dashboardService.CallDashboardGetMethod("MeadStyle", typeof(IEnumerable<MeadStyle>), o => SetMeadStyles(o as dynamic), "");
        }

        private void SetMeadStyles(IEnumerable<MeadStyle> meadStyles)
        {
            // Styles is kept sorted by name. LoadingMeadStyles is cleared only on this path.
            Styles = new ObservableCollection<MeadStyle>(meadStyles.OrderBy(b => b.StyleName));

            LoadingMeadStyles = false;
        }

        [MediatorMessageSink("selectbeveragestyle", ParameterType = typeof(MeadStyle))]
        public void GotoStyle(MeadStyle meadStyle)
        {
            try
            {
                Style = meadStyle;
                ParentStyleList = new ObservableCollection<StyleListItem>();
                // The list is rebuilt for each selection, so rows from a previously shown style do
                // not remain.
                foreach (var pId in meadStyle.ParentIds)
                {
                    ParentStyleList.Add(new StyleListItem() { StyleId = pId });
                }

                // Saving is enabled only after a style has been selected.
                CanSave = true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Collects ancestor ids depth-first, placing each parent before its own ancestors. For
        /// example, with A→[B] and B→[C], "A" gives [B, C]. An id not found in Styles adds no
        /// entries of its own.
        /// </summary>
        private List<string> GetStyleAncestorList(string styleId)
        {
            var ancestors = new List<string>();

            var style = Styles.FirstOrDefault(s => s.Id == styleId);

            // The walk does not expand the edited style's stored entry, so its old parents are not
            // read in place of the parents being saved.
            if (style != null && style.Id != Style.Id && style.ParentIds != null)
            {
                foreach (var pId in style.ParentIds)
                {
                    ancestors.Add(pId);
                    ancestors.AddRange(GetStyleAncestorList(pId));
                }
            }

            return ancestors;
        }
    }
}
