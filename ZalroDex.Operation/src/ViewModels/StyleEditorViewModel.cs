/*
 * Edits one beverage style, including its culture-specific names, colour and parent styles, and
 * checks it against every style of the type. The constructor starts an asynchronous load of all
 * styles, and LoadingStyles stays true until SetStyles stores them in name order. Open, called by
 * the subclass, then supplies the style to edit and turns on CanSave. SaveStyle collects the
 * parent rows and validates them against the loaded Styles through GetStyleAncestorList. It then
 * stamps the updater, posts synchronously and announces the saved style. Style starts as an empty
 * TStyle, so bindings and SRM have an object before Open runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using log4net;
using log4net.Config;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.Contracts;
using ZalroDex.Common.Models;
using ZalroDex.Operation.Controls;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Models;
using ZalroDex.Services.ServiceInterfaces;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// A style editor as the CBD beverage one: the style arrives through the subclass's
    /// "selectbeveragestyle" sink (Open), is read from and posted to the route named after the
    /// style type, and a save is announced through "updatebeveragestyle".
    /// </summary>
    public abstract class StyleEditorViewModel<TStyle> : NotifyPropertyChangedBase where TStyle : BeverageStyle, new()
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(StyleEditorViewModel<TStyle>));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private readonly SRMColors _srmColors = new SRMColors();
        private readonly string _route;
        private readonly string _caption;
        private TStyle _style;
        private ObservableCollection<TStyle> _styles;
        private ObservableCollection<StyleListItem> _parentStyleList;
        private int _srm;
        private bool _loadingStyles;
        private bool _canSave;

        protected StyleEditorViewModel(IDashboardService dashboardService, IMediator mediator, string route, string caption)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            EditCultureSpecificNameCommand = new DelegateCommand(EditCultureSpecificName);
            SaveCommand = new DelegateCommand(SaveStyle);

            _dashboardService = dashboardService;
            _mediator = mediator;
            _route = route;
            _caption = caption;
            // Registering lets the mediator deliver messages to this instance.
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
            Style = new TStyle();
            StyleColors = new StyleColors();
            LoadingStyles = true;
            // The styles arrive later through the callback. Until then Styles stays null and
            // LoadingStyles stays true.
            _dashboardService.CallDashboardGetMethod(_route, typeof(IEnumerable<TStyle>),
                o => SetStyles((IEnumerable<TStyle>)o), "");
        }

        public DelegateCommand EditCultureSpecificNameCommand { get; set; }
        public DelegateCommand SaveCommand { get; set; }

        public TStyle Style
        {
            get { return _style; }
            set
            {
                _style = value;
                OnPropertyChanged(() => Style);
            }
        }

        public ObservableCollection<TStyle> Styles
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
                // The SRM number indexes the colour table, and the colour it returns is written
                // into the style. The change to Style is then raised so that bindings on the style
                // read the new colour.
                Style.Color = _srmColors[_srm];
                OnPropertyChanged(() => Style);
            }
        }

        public bool LoadingStyles
        {
            get { return _loadingStyles; }
            set
            {
                _loadingStyles = value;
                OnPropertyChanged(() => LoadingStyles);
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

        /// <summary>
        /// Takes the style chosen by the opener; its ParentIds become the parent rows.
        /// </summary>
        protected void Open(TStyle style)
        {
            Style = style;
            // Each parent id becomes its own editable row, so the window can add, change or clear
            // rows before SaveStyle reads them back.
            ParentStyleList = new ObservableCollection<StyleListItem>(style.ParentIds.Select(id => new StyleListItem { StyleId = id }));
            CanSave = true;
        }

        private void SetStyles(IEnumerable<TStyle> styles)
        {
            Styles = new ObservableCollection<TStyle>(styles.OrderBy(s => s.StyleName));
            LoadingStyles = false;
        }

        private void EditCultureSpecificName()
        {
            // The names dictionary is copied into editable rows, one per culture. The dictionary
            // itself is replaced only if the dialog is accepted.
            var cultureSpecificNames = new ObservableCollection<CultureSpecificValue>(
                Style.CultureSpecificStyleNames.Select(cs => new CultureSpecificValue { Culture = cs.Key, Value = cs.Value }));
            var defaultCulture = _currentLocalState.StoreLocation.DefaultCultureOverride;
            // If the store overrides the default culture and no row exists for that culture, an
            // empty row is added so it can be filled in.
            if (!String.IsNullOrEmpty(defaultCulture) && cultureSpecificNames.All(cs => cs.Culture != defaultCulture))
                cultureSpecificNames.Add(new CultureSpecificValue { Culture = defaultCulture, Value = String.Empty });
            var cultureSpecificNameWindow = new CultureSpecificNameWindow
            {
                DefaultName = Style.StyleName,
                CultureSpecificNames = cultureSpecificNames
            };

            if (cultureSpecificNameWindow.ShowDialog() == true)
            {
                // Rows with a blank culture or a blank value are dropped, and for a repeated
                // culture the last row wins. For example, rows (fr, A), (fr, B) and (de, empty)
                // give { fr: B }.
                Style.CultureSpecificStyleNames = cultureSpecificNameWindow.CultureSpecificNames
                    .Where(cs => !String.IsNullOrEmpty(cs.Culture) && !String.IsNullOrEmpty(cs.Value))
                    .GroupBy(cs => cs.Culture).ToDictionary(g => g.Key, g => g.Last().Value);
            }
        }

        /// <summary>
        /// Saves when the style has a parent, a name no other style has, no parent that is an
        /// ancestor of another parent, and a name that is not blank.
        /// </summary>
        private void SaveStyle()
        {
            // Rows with an empty id are dropped, and the remaining ids replace the style's
            // parents.
            Style.ParentIds = ParentStyleList.Distinct().Where(ps => !String.IsNullOrEmpty(ps.StyleId)).Select(ps => ps.StyleId).ToList();
            if (Style.ParentIds.Count == 0)
            {
                MessageBox.Show("A style must have at least one parent style.", _caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Names are compared after trimming, and the style's own entry is skipped by Id. A new
            // style has a null Id, so any loaded style with the same name blocks it.
            if (Styles.Any(s => s.StyleName.Trim() == Style.StyleName.Trim() && s.Id != Style.Id))
            {
                MessageBox.Show("This style already exists.", _caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // A parent whose ancestors include the edited style would make the style its own
            // ancestor. For example, if A's parent is B and B is being edited, choosing A as B's
            // parent fails here.
            if (Style.ParentIds.Any(parentId => parentId == Style.Id || GetStyleAncestorList(parentId).Contains(Style.Id)))
            {
                MessageBox.Show("A style cannot be its own parent or ancestor.", _caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // A parent is redundant when it is already an ancestor of another chosen parent. For
            // example, parents X and Y, where Y's parent is X, fail here.
            if (Style.ParentIds.Any(parentId => GetStyleAncestorList(parentId).Any(pa => Style.ParentIds.Contains(pa))))
            {
                MessageBox.Show("This style contains redundant parent styles", _caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Only a name that is not blank after trimming is saved, and the name stored is the
            // trimmed one. A blank name ends the method without a message.
            if (!String.IsNullOrEmpty(Style.StyleName.Trim()))
            {
                CanSave = false;
                Style.StyleName = Style.StyleName.Trim();
                Style.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                Style.UpdatedById = _currentLocalState.CurrentUser.Id;
                Style.DateUpdated = DateTime.Now;
                // The post is synchronous, so the update message below is sent only after the
                // server call returns.
                _dashboardService.CallDashboardPostMethodSync(_route, Style);
                OnPropertyChanged(() => Style);
                _mediator.NotifyColleagues("updatebeveragestyle", Style);
            }
        }

        /// <summary>
        /// Every ancestor id of a style through the loaded Styles, nearest first.
        /// </summary>
        private List<string> GetStyleAncestorList(string styleId)
        {
            // Walks Styles depth first, adding each parent id followed by that parent's own
            // ancestors. The walk stops at ids not found in Styles, at styles without ParentIds,
            // and at the style being edited. Its stored parents, which this save replaces, are
            // therefore not used.
            var ancestors = new List<string>();
            var currentStyle = Styles.FirstOrDefault(s => s.Id == styleId);
            if (currentStyle != null && currentStyle.Id != Style.Id && currentStyle.ParentIds != null)
            {
                foreach (string parentId in currentStyle.ParentIds)
                {
                    ancestors.Add(parentId);
                    ancestors.AddRange(GetStyleAncestorList(parentId));
                }
            }
            return ancestors;
        }

        public class StyleListItem
        {
            public string StyleId { get; set; }
        }
    }
}
