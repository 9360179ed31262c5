/*
 * Edits one coffee style and checks its place in the style hierarchy before writing it through the
 * dashboard service. All styles are requested at construction and kept, sorted by name, in Styles.
 * The style to edit arrives over the mediator, and its parent ids become editable rows in
 * ParentStyleList. Saving rebuilds the parent ids from those rows and refuses a style with no
 * parent, a duplicate name, a cycle back to itself, or a parent that is already an ancestor of
 * another listed parent. GetStyleAncestorList walks the parent ids held in Styles to supply those
 * hierarchy checks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.CoffeeModels;
using ZalroDex.Operation.Controls;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Models;
using ZalroDex.Services.ServiceInterfaces;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using log4net;
using log4net.Config;

namespace ZalroDex.Operation.ViewModels.CoffeeViewModels
{
    [ExportViewModel("CoffeeStyleViewModel")]
    public class CoffeeStyleViewModel : NotifyPropertyChangedBase
    {
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private CoffeeStyle _coffeeStyle;
        private readonly SRMColors _srmColors = new SRMColors();
        private IEnumerable<CoffeeStyle> _styles;
        private ObservableCollection<StyleListItem> _parentStyleList;
        private int _srm;
        private bool _canSave;
        private static readonly ILog Log = LogManager.GetLogger(typeof(CoffeeStyleViewModel));

        /// <summary>
        /// One editable row of the parent list; a row whose StyleId is null or empty is ignored on
        /// save.
        /// </summary>
        public class StyleListItem
        {
            public string StyleId { get; set; }
        }

        [ImportingConstructor]
        public CoffeeStyleViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new System.IO.FileInfo("ZalroDex.Operation.exe.log4net"));
            EditCultureSpecificNameCommand = new DelegateCommand(EditCultureSpecificName);
            SaveCommand = new DelegateCommand(SaveStyle);
            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
            Style = new CoffeeStyle();
            StyleColors = new StyleColors();
            // GetStyles passes SetCoffeeStyles as the callback that fills Styles, and both
            // SaveStyle and the ancestor walk read from Styles.
            GetStyles();
        }

        #region Commands

        public DelegateCommand EditCultureSpecificNameCommand { get; set; }
        public DelegateCommand SaveCommand { get; set; }

        #endregion

        public CoffeeStyle Style
        {
            get { return _coffeeStyle; }
            set
            {
                _coffeeStyle = value;
                OnPropertyChanged(() => Style);
            }
        }

        public IEnumerable<CoffeeStyle> Styles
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

        /// <summary>
        /// Setting SRM looks up the matching color in SRMColors and writes it into Style.Color. It
        /// then raises Style so that color bindings refresh, acting on whichever Style is current
        /// at that moment.
        /// </summary>
        public int SRM
        {
            get { return _srm; }
            set
            {
                _srm = value;
                OnPropertyChanged(() => SRM);
                Style.Color = _srmColors[_srm];
                OnPropertyChanged(() => Style);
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
        private void EditCultureSpecificName()
        {
            var existingCultureSpecificNames = new ObservableCollection<CultureSpecificValue>();
            foreach (var styleName in Style.CultureSpecificStyleNames)
            {
                existingCultureSpecificNames.Add(new CultureSpecificValue { Culture = styleName.Key, Value = styleName.Value });
            }
            if ((!string.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride)) &&
                existingCultureSpecificNames.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
            {
                existingCultureSpecificNames.Add(new CultureSpecificValue { Culture = _currentLocalState.StoreLocation.DefaultCultureOverride, Value = string.Empty });
            }
            var cultureSpecificNameWindow = new CultureSpecificNameWindow
            {
                DefaultName = Style.StyleName,
                CultureSpecificNames = existingCultureSpecificNames
            };
            if (cultureSpecificNameWindow.ShowDialog() == true)
            {
                // Rows with an empty culture or an empty value are discarded. Of a repeated
                // culture, the last row is kept.
                Style.CultureSpecificStyleNames = cultureSpecificNameWindow.CultureSpecificNames
                    .Where(cs => !string.IsNullOrEmpty(cs.Culture) && !string.IsNullOrEmpty(cs.Value))
                    .GroupBy(cs => cs.Culture).ToDictionary(g => g.Key, g => g.Last().Value);
            }
        }
        
        public void SaveStyle()
        {
            // Parent ids are rebuilt from the editable rows in row order, skipping rows with no
            // id. The style keeps these ids even if a later check stops the save.
            Style.ParentIds = ParentStyleList.Distinct().Where(ps=>!string.IsNullOrEmpty(ps.StyleId)).Select(ps => ps.StyleId).ToList();
            if (Style.ParentIds.Count == 0)
            {
                MessageBox.Show("A style must have at least one parent style.", "Coffee Styles", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Names are compared trimmed and case-sensitively, ignoring the style with the same
            // Id, so "Latte " clashes with another "Latte" but "latte" does not.
            if (Styles.Any(s => s.StyleName.Trim() == Style.StyleName.Trim() && s.Id != Style.Id))
            {
                MessageBox.Show("This style already exists.", "Coffee Styles", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Each parent is checked against its own ancestors. The style may not be its own
            // parent or appear above a parent, and no listed parent may also be an ancestor of
            // another. For example, parents [A, B] where A's parent is B give A's ancestors [B],
            // which contains the listed B, so the save stops as redundant.
            foreach (var parentStyle in Style.ParentIds)
            {
                var ancestorStyles = GetStyleAncestorList(parentStyle);
                // GetStyleAncestorList adds a parent id before recursing and stops once it reaches
                // the edited style. A chain leading back to this style therefore ends with this
                // style's Id, which this check finds.
                if (parentStyle == Style.Id || ancestorStyles.Contains(Style.Id))
                {
                    MessageBox.Show("A style cannot be its own parent or ancestor.", "Coffee Styles", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                if (ancestorStyles.Any(pa=>Style.ParentIds.Any(s=>s==pa)))
                {
                    MessageBox.Show("This style contains redundent parent styles", "Coffee Styles", MessageBoxButton.OK, MessageBoxImage.Warning);   
                    return;
                }
            }
            // A blank name stops the save silently, after all the hierarchy checks have already
            // run.
            if (!string.IsNullOrEmpty(Style.StyleName.Trim()))
            {
                CanSave = false;
                Style.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                Style.UpdatedById = _currentLocalState.CurrentUser.Id;
                Style.DateUpdated = DateTime.Now;
                // The post is synchronous: the change notice and the updatebeveragestyle message
                // follow once it returns. CanSave stays false until the next GotoStyle.
                _dashboardService.CallDashboardPostMethodSync("CoffeeStyle", Style);
                OnPropertyChanged(() => Style);
                _mediator.NotifyColleagues("updatebeveragestyle", Style);
            }
        }

        private void GetStyles()
        {
            // The callback casts its result with dynamic, so the call binds to the
            // IEnumerable<CoffeeStyle> parameter of SetCoffeeStyles at runtime.
            _dashboardService.CallDashboardGetMethod("CoffeeStyle",typeof(System.Collections.Generic.IEnumerable<CoffeeStyle>),
                o => SetCoffeeStyles((dynamic) o), "");
        }
        private void SetCoffeeStyles(IEnumerable<CoffeeStyle> CoffeeStyles)
        {
            // Replacing the whole collection, sorted by StyleName, raises Styles once so bindings
            // pick up the sorted list.
            Styles = new ObservableCollection<CoffeeStyle>(CoffeeStyles.OrderBy(b => b.StyleName));
        }

        [MediatorMessageSink("selectbeveragestyle", ParameterType = typeof(CoffeeStyle))]
        public void GotoStyle(CoffeeStyle coffeeStyle)
        {
            // Replaces the edited style and builds one parent row per id in its ParentIds, which
            // must not be null here, then enables saving.
            Style = coffeeStyle;
            ParentStyleList = new ObservableCollection<StyleListItem>();
            foreach (var parentStyle in coffeeStyle.ParentIds)
            {
                ParentStyleList.Add(new StyleListItem { StyleId = parentStyle });
            }
            CanSave = true;
        }

        /// <summary>
        /// Returns every ancestor id of styleId depth-first, each parent followed by its own
        /// ancestors; an id reached by two paths appears twice. For example, if X has parent Y, Y
        /// has parent Z and Z has none, X gives [Y, Z]. An id not found in Styles, a style without
        /// ParentIds, and the style being edited each yield an empty list.
        /// </summary>
        private List<string> GetStyleAncestorList(string styleId)
        {
            var ancestorStyles = new List<string>();
            // Get style from all Styles
            var CoffeeStyle = Styles.FirstOrDefault(s => s.Id == styleId);
            // Stopping at the edited style keeps the walk from following that style's stored
            // parent ids, which the current edit may be replacing.
            if (CoffeeStyle?.ParentIds != null && CoffeeStyle.Id != Style.Id)
            {
                foreach (var parentStyle in CoffeeStyle.ParentIds)
                {
                    ancestorStyles.Add(parentStyle);
                    ancestorStyles.AddRange(GetStyleAncestorList(parentStyle));
                }
            }
            return ancestorStyles;
        }
    }
}
