/*
 * Backs the editor for one soft drink style. On construction it starts an asynchronous load of all
 * styles into Styles. The style to edit arrives through the mediator's "selectbeveragestyle"
 * message, which also fills ParentStyleList with that style's parent ids. SaveStyle checks the
 * parents and the name against the loaded Styles, posts the style synchronously and broadcasts
 * "updatebeveragestyle". Both Styles and ParentStyleList stay null until the load callback and
 * GotoStyle have run, and SaveStyle reads both.
 */
using ZalroDex.Common;
using ZalroDex.Common.Models.SoftDrinkModels;
using ZalroDex.Operation.Controls;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Models;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels.SoftDrinkViewModels
{
    [ExportViewModel("SoftDrinkStyleViewModel")]
    public class SoftDrinkStyleViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SoftDrinkStyleViewModel));
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;

        public StyleColors StyleColors { get; private set; }

        /// <summary>
        /// Colour lookup indexed by the SRM value; only the SRM setter reads it.
        /// </summary>
        private readonly SRMColors _srmColors = new SRMColors();

        private SoftDrinkStyle _softDrinkStyle;
        public DelegateCommand EditCultureSpecificNameCommand { get; set; }
        public DelegateCommand SaveCommand { get; set; }

        public SoftDrinkStyle Style
        {
            get { return _softDrinkStyle; }
            set
            {
                _softDrinkStyle = value;
                OnPropertyChanged(() => Style);
            }
        }

        private ObservableCollection<SoftDrinkStyle> _styles;
        public ObservableCollection<SoftDrinkStyle> Styles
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

        private int _srm;
        public int SRM
        {
            get { return _srm; }
            set
            {
                _srm = value;
                OnPropertyChanged(() => SRM);
                // The looked-up colour is written into the current Style, and a change for Style
                // is raised so that bindings on its colour refresh. This relies on Style being
                // non-null, which the constructor's placeholder ensures.
                Style.Color = _srmColors[_srm];
                OnPropertyChanged(() => Style);
            }
        }

        private bool _loadingSoftDrinkStyles;
        public bool LoadingSoftDrinkStyles
        {
            get { return _loadingSoftDrinkStyles; }
            set
            {
                _loadingSoftDrinkStyles = value;
                OnPropertyChanged(() => LoadingSoftDrinkStyles);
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

        [ImportingConstructor]
        public SoftDrinkStyleViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // log4net is configured from a file path relative to the working directory, and this
            // runs for every instance that is constructed.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            EditCultureSpecificNameCommand = new DelegateCommand(EditCultureSpecificName);
            SaveCommand = new DelegateCommand(SaveStyle);
            _dashboardService = dashboardService;

            _mediator = mediator;
            // Registration lets the mediator deliver messages to methods marked with
            // MediatorMessageSink, such as GotoStyle.
            _mediator.Register(this);

            _currentLocalState = LocalState.CurrentLocalState.GetCurrentLocalState();
            // This placeholder keeps the SRM setter and the name editor from dereferencing null
            // before any style is selected.
            Style = new SoftDrinkStyle();

            StyleColors = new StyleColors();

            // The call returns before the data arrives, so Styles stays null until
            // SetSoftDrinkStyles runs.
            GetStyles();
        }

        private void EditCultureSpecificName()
        {
            var cultureSpecificNames = new ObservableCollection<CultureSpecificValue>();
            foreach (var culture in Style.CultureSpecificStyleNames)
                cultureSpecificNames.Add(new CultureSpecificValue { Culture = culture.Key, Value = culture.Value });
            // When the store has a default culture override that has no row yet, an empty row is
            // added for it so the user can fill it in. For example, existing names for en-US and
            // fr-FR with an override of de-DE give three rows, the last with an empty value.
            if (!string.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride) && cultureSpecificNames.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
                cultureSpecificNames.Add(new CultureSpecificValue
                {
                    Culture = _currentLocalState.StoreLocation.DefaultCultureOverride,
                    Value = string.Empty
                });

            // The dialog works on a copied collection, so the style's dictionary is replaced only
            // when the dialog returns true.
            var editCultureSpecificNameWindow = new CultureSpecificNameWindow
            {
                DefaultName = Style.StyleName,
                CultureSpecificNames = cultureSpecificNames
            };
            // Rows with an empty culture or value are dropped. Of two rows with the same culture,
            // the last one is kept.
            if (editCultureSpecificNameWindow.ShowDialog() == true)
                Style.CultureSpecificStyleNames = editCultureSpecificNameWindow.CultureSpecificNames
                    .Where(cs => !string.IsNullOrEmpty(cs.Culture) && !string.IsNullOrEmpty(cs.Value))
                    .GroupBy(cs => cs.Culture).ToDictionary(g => g.Key, g => g.Last().Value);
        }

        public void SaveStyle()
        {
            // Parent rows with an empty id are dropped, and the remaining ids become the style's
            // ParentIds before any check runs.
            Style.ParentIds = ParentStyleList.Distinct().Where(ps => !string.IsNullOrEmpty(ps.StyleId)).Select(ps => ps.StyleId).ToList();
            if (Style.ParentIds.Count == 0)
            {
                MessageBox.Show("A style must have at least one parent style.", "Soft Drink Styles", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Names are compared after trimming and are case-sensitive. The style's own entry is
            // excluded by Id, so re-saving an unchanged name passes.
            if (Styles.Any(s => s.StyleName.Trim() == Style.StyleName.Trim() && s.Id != Style.Id))
            {
                MessageBox.Show("This style already exists.", "Soft Drink Styles", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            foreach (var pt in Style.ParentIds)
            {
                // For a style C being edited, choosing parent A is rejected when A is C itself or
                // when C appears among A's ancestors. The second check flags redundant parents:
                // with parents A and B, where B is an ancestor of A, B adds nothing, so the save
                // stops.
                var ancestors = GetStyleAncestorList(pt);
                if (pt == Style.Id || ancestors.Contains(Style.Id))
                {
                    MessageBox.Show("A style cannot be its own parent or ancestor.", "Soft Drink Styles", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                if (ancestors.Any(pa => Style.ParentIds.Any(s => s == pa)))
                {
                    MessageBox.Show("This style contains redundent parent styles", "Soft Drink Styles", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }
            // A name that is empty after trimming skips the save without any message.
            if (!string.IsNullOrEmpty(Style.StyleName.Trim()))
            {
                // Saving stays disabled after a successful post until GotoStyle selects a style
                // again.
                CanSave = false;
                Style.StyleName = Style.StyleName.Trim();
                Style.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                Style.UpdatedById = _currentLocalState.CurrentUser.Id;
                Style.DateUpdated = DateTime.Now;
                _dashboardService.CallDashboardPostMethodSync("SoftDrinkStyle", Style);
                OnPropertyChanged(() => Style);
                // Colleagues receive the same Style instance that was just posted.
                _mediator.NotifyColleagues("updatebeveragestyle", Style);
            }
        }

        private void GetStyles()
        {
            LoadingSoftDrinkStyles = true;
            // The result is cast through dynamic so that the runtime binds it to
            // SetSoftDrinkStyles' IEnumerable parameter.
            _dashboardService.CallDashboardGetMethod("SoftDrinkStyle", typeof (IEnumerable<SoftDrinkStyle>), o => { SetSoftDrinkStyles((dynamic) o); }, "");
        }

        private void SetSoftDrinkStyles(IEnumerable<SoftDrinkStyle> softDrinkStyles)
        {
            // The list is ordered by name, and the loading flag clears only after Styles is set.
            Styles = new ObservableCollection<SoftDrinkStyle>(softDrinkStyles.OrderBy(b => b.StyleName));
            LoadingSoftDrinkStyles = false;
        }

        [MediatorMessageSink("selectbeveragestyle", ParameterType = typeof (SoftDrinkStyle))]
        public void GotoStyle(SoftDrinkStyle softDrinkStyle)
        {
            try
            {
                Style = softDrinkStyle;
                // A fresh collection is built on each selection, one row per parent id. CanSave is
                // then set to true so the newly selected style can be saved.
                ParentStyleList = new ObservableCollection<StyleListItem>();
                foreach (var p in softDrinkStyle.ParentIds)
                    ParentStyleList.Add(new StyleListItem {StyleId = p});

                CanSave = true;
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Collects every ancestor id of styleId depth-first, adding each parent before that
        /// parent's own ancestors. For example, if A has parent B and B has parent C, the result
        /// for A is [B, C]. Ids missing from Styles add nothing further, and ids reached through
        /// more than one path appear more than once. Recursion stops at the style being edited, so
        /// a loop that passes through it ends there.
        /// </summary>
        private List<string> GetStyleAncestorList(string styleId)
        {
            var output = new List<string>();
            var style = Styles.FirstOrDefault(s => s.Id == styleId);
            if (style != null && style.Id != Style.Id && style.ParentIds != null)
            {
                foreach (var p in style.ParentIds)
                {
                    output.Add(p);
                    output.AddRange(GetStyleAncestorList(p));
                }
            }
            return output;
        }

        /// <summary>
        /// Row wrapper for one parent id, which lets the parent list be edited as rows of a
        /// collection.
        /// </summary>
        public class StyleListItem
        {
            public string StyleId { get; set; }
        }
    }
}
