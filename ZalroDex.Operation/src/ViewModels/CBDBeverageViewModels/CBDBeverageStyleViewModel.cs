/*
 * View model for editing one beverage style. Construction starts an asynchronous load of every
 * style into Styles. A "selectbeveragestyle" mediator message then hands in the style to edit
 * through GotoStyle, which fills ParentStyleList and enables CanSave. SaveStyle rebuilds the
 * parent ids from ParentStyleList and checks them against Styles for a duplicate name, cycles and
 * redundant parents. It then posts synchronously and broadcasts "updatebeveragestyle". SaveStyle
 * reads ParentStyleList and Styles without null checks, so both GotoStyle and the load callback
 * must have run first.
 */
using log4net;
using log4net.Config;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.ViewModelLocator;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.CBDBeverageModels;
using ZalroDex.Services.ServiceInterfaces;
using ZalroDex.Operation.Controls;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Models;


namespace ZalroDex.Operation.ViewModels.CBDBeverageViewModels
{
    [ExportViewModel("CBDBeverageStyleViewModel")]
    public class CBDBeverageStyleViewModel : NotifyPropertyChangedBase
    {
        #region Declarations

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        /// <summary>
        /// Obtained once at construction; SaveStyle reads the current user from it and
        /// EditCultureSpecificName reads the store location's culture override.
        /// </summary>
        private readonly CurrentLocalState _currentLocalState;
        /// <summary>
        /// Indexed by the SRM value in the SRM setter to get the colour written into Style.Color.
        /// </summary>
        private readonly SRMColors _srmColors = new SRMColors();
        private CBDBeverageStyle _cbdBeverageStyle;
        private ObservableCollection<CBDBeverageStyle> _styles;
        private ObservableCollection<StyleListItem> _parentStyleList;
        private int _srm;
        private bool _loadingCBDBeverageStyles;
        private bool _canSave;

        #endregion Declarations

        #region Constructors

        [ImportingConstructor]
        public CBDBeverageStyleViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // Runs on every construction and resolves the config file name against the process
            // working directory.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            EditCultureSpecificNameCommand = new DelegateCommand(EditCultureSpecificName);
            SaveCommand = new DelegateCommand(SaveStyle);

            _dashboardService = dashboardService;
            _mediator = mediator;
            // Registration lets the mediator deliver messages to methods marked
            // MediatorMessageSink, such as GotoStyle.
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
            // A non-null placeholder, so bindings and the SRM setter have an object to use before
            // GotoStyle supplies the real style.
            Style = new CBDBeverageStyle();
            StyleColors = new StyleColors();
            // Returns before the data arrives; Styles stays null until SetCBDBeverageStyles runs
            // from the callback.
            GetStyles();
        }

        #endregion Constructors

        #region Properties

        public DelegateCommand EditCultureSpecificNameCommand { get; set; }
        public DelegateCommand SaveCommand { get; set; }

        public CBDBeverageStyle Style
        {
            get { return _cbdBeverageStyle; }
            set
            {
                _cbdBeverageStyle = value;
                OnPropertyChanged(() => Style);
            }
        }

        public ObservableCollection<CBDBeverageStyle> Styles
        {
            get { return _styles; }
            set
            {
                _styles = value;
                OnPropertyChanged(() => Styles);
            }
        }

        public ObservableCollection<StyleListItem> ParentStyleList
        {
            get { return _parentStyleList; }
            set
            {
                _parentStyleList = value;
                OnPropertyChanged(() => ParentStyleList);
            }
        }

        public int SRM
        {
            get { return _srm; }
            set
            {
                _srm = value;
                OnPropertyChanged(() => SRM);
                // Style.Color is derived from the SRM index, and Style's change is raised again so
                // bindings that read its colour refresh.
                Style.Color = _srmColors[_srm];
                OnPropertyChanged(() => Style);
            }
        }

        public bool LoadingCBDBeverageStyles
        {
            get { return _loadingCBDBeverageStyles; }
            set
            {
                _loadingCBDBeverageStyles = value;
                OnPropertyChanged(() => LoadingCBDBeverageStyles);
            }
        }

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

        #endregion Properties

        #region Methods
        private void EditCultureSpecificName()
        {
            var cultureSpecificNames = new ObservableCollection<CultureSpecificValue>();
            foreach (KeyValuePair<string, string> csName in Style.CultureSpecificStyleNames)
            {
                cultureSpecificNames.Add(new CultureSpecificValue() { Culture = csName.Key, Value = csName.Value });
            }
            // Adds an empty row for the store's default culture override when no row has that
            // culture yet, so the dialog offers it for entry.
            if (!String.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride) && cultureSpecificNames.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
                cultureSpecificNames.Add(new CultureSpecificValue() { Culture = _currentLocalState.StoreLocation.DefaultCultureOverride, Value = String.Empty });
            var cultureSpecificNameWindow = new CultureSpecificNameWindow()
            {
                DefaultName = Style.StyleName,
                CultureSpecificNames = cultureSpecificNames
            };

            if (cultureSpecificNameWindow.ShowDialog() == true)
            {
                // Only applied when the dialog is confirmed. Rows with an empty culture or value
                // are discarded. Of two rows that share a culture, the last is kept.
                Style.CultureSpecificStyleNames =
                    cultureSpecificNameWindow.CultureSpecificNames
                        .Where(cs => !String.IsNullOrEmpty(cs.Culture) && !String.IsNullOrEmpty(cs.Value))
                        .GroupBy(cs => cs.Culture).ToDictionary(g => g.Key, g => g.Last().Value);
            }
        }
        public void SaveStyle()
        {
            
            // Rows with an empty StyleId are dropped; at least one real parent must remain.
            Style.ParentIds = ParentStyleList.Distinct().Where(ps => !String.IsNullOrEmpty(ps.StyleId)).Select(ps => ps.StyleId).ToList();
            if (Style.ParentIds.Count == 0)
            {
                MessageBox.Show("A style must have at least one parent style.",
                    "CBD Beverage Styles", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            //check if entered style already exists
            if (Styles.Any(s => s.StyleName.Trim() == Style.StyleName.Trim()
                    && s.Id != Style.Id))
            {
                MessageBox.Show("This style already exists.",
                    "CBD Beverage Styles", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            //check if style has a redundant parent
            foreach (string parentId in Style.ParentIds)
            {
                // Cycle check: if the edited style A lists parent B, and B's stored ancestors
                // include A, the save is refused.
                var ancestorStyleList = GetStyleAncestorList(parentId);
                if (parentId == Style.Id || ancestorStyleList.Contains(Style.Id))
                {
                    MessageBox.Show("A style cannot be its own parent or ancestor.", "CBD Beverage Styles", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // Redundancy check: with parents B and C, where C is already an ancestor of B, C
                // is redundant and the save is refused.
                if (ancestorStyleList.Any(pa => Style.ParentIds.Any(s => s == pa)))
                {
                    MessageBox.Show("This style contains redundant parent styles",
                        "CBD Beverage Styles", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }
            // A name that is blank after trimming skips the save without any message.
            if (!String.IsNullOrEmpty(Style.StyleName.Trim()))
            {
                // Stays false after a save; only GotoStyle sets it true again.
                CanSave = false;
                Style.StyleName = Style.StyleName.Trim();
                Style.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                Style.UpdatedById = _currentLocalState.CurrentUser.Id;
                Style.DateUpdated = DateTime.Now;
                // Blocks until the post returns, so colleagues notified below see the saved state.
                _dashboardService.CallDashboardPostMethodSync("CBDBeverageStyle", Style);
                OnPropertyChanged(() => Style);
                _mediator.NotifyColleagues("updatebeveragestyle", Style);
            }
        }

        private void GetStyles()
        {
            // Cleared in SetCBDBeverageStyles when the callback delivers the results.
            LoadingCBDBeverageStyles = true;
            _dashboardService.CallDashboardGetMethod(
                     "CBDBeverageStyle",
                     typeof(IEnumerable<CBDBeverageStyle>),
                     o => SetCBDBeverageStyles((IEnumerable<CBDBeverageStyle>)o), "");
        }

        private void SetCBDBeverageStyles(IEnumerable<CBDBeverageStyle> cbdBeverageStyles)
        {
            // The list is replaced as a whole and ordered by name for display.
            Styles = new ObservableCollection<CBDBeverageStyle>(cbdBeverageStyles.OrderBy(b => b.StyleName));
            LoadingCBDBeverageStyles = false;
        }

        [MediatorMessageSink("selectbeveragestyle", ParameterType = typeof(CBDBeverageStyle))]
        public void GotoStyle(CBDBeverageStyle cbdBeverageStyle)
        {
            try
            {
                Style = cbdBeverageStyle;
                // A fresh list is built for each selected style, one row per stored parent id.
                ParentStyleList = new ObservableCollection<StyleListItem>();
                foreach (string styleId in cbdBeverageStyle.ParentIds)
                {
                    ParentStyleList.Add(new StyleListItem() { StyleId = styleId });
                }
                CanSave = true;
            }
            catch (Exception) { throw; }
        }
        /// <summary>
        /// Walks stored ParentIds depth-first and returns every ancestor id of the given style,
        /// repeating an id if it is reached by more than one path. For example, if B has parents
        /// [C] and C has none, GetStyleAncestorList("B") returns ["C"]. An unknown id, or a style
        /// with null ParentIds, yields an empty list. The edited style's own stored entry is
        /// skipped, so its saved parents are not traced; only the pending Style.ParentIds matter.
        /// </summary>
        private List<string> GetStyleAncestorList(string styleId)
        {
            List<string> retList = new List<string>();
            var currentStyle = Styles.FirstOrDefault(s => s.Id == styleId);
            if (currentStyle != null && currentStyle.Id != Style.Id && currentStyle.ParentIds != null)
            {
                foreach (string parentId in currentStyle.ParentIds)
                {
                    retList.Add(parentId);
                    retList.AddRange(GetStyleAncestorList(parentId));
                }
            }
            return retList;
        }

        #endregion Methods
        /// <summary>
        /// One shared logger for all instances of this view model.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(CBDBeverageStyleViewModel));

        /// <summary>
        /// A row of ParentStyleList, wrapping a single parent id so that each entry can be edited
        /// through binding.
        /// </summary>
        public class StyleListItem
        {
            public string StyleId { get; set; }
        }
    }
}
