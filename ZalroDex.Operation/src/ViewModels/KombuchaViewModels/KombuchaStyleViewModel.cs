/*
 * Edits one kombucha style at a time for a WPF view. On construction it starts an asynchronous
 * fetch of all styles from the dashboard service. It then waits for a "selectbeveragestyle"
 * mediator message, which sets the style being edited and its parent list. Saving checks the
 * parent list and the name against the loaded Styles, posts the style synchronously and broadcasts
 * "updatebeveragestyle". SaveStyle needs both the Styles fetch to have completed and GotoStyle to
 * have built ParentStyleList, since its checks read both.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using ZalroDex.Common;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.KombuchaModels;
using ZalroDex.Operation.Controls;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Models;
using ZalroDex.Services.ServiceInterfaces;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels.KombuchaViewModels
{
    [ExportViewModel("KombuchaStyleViewModel")]
    public class KombuchaStyleViewModel : NotifyPropertyChangedBase
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(KombuchaStyleViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;

        private KombuchaStyle _kombuchaStyle;
        private ObservableCollection<KombuchaStyle> _styles;
        private ObservableCollection<StyleListItem> _parentStyleList;
        private int _srm;

        private bool _loadingKombuchaStyles;
        private readonly SRMColors _srmColors = new();
        private bool _canSave;

        [ImportingConstructor]
        public KombuchaStyleViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // Reads the log4net settings from a file path relative to the working directory, each
            // time an instance is built.
            log4net.Config.XmlConfigurator.Configure(new System.IO.FileInfo("ZalroDex.Operation.exe.log4net"));
            EditCultureSpecificNameCommand = new DelegateCommand(EditCultureSpecificName);
            SaveCommand = new DelegateCommand(SaveStyle);
            _dashboardService = dashboardService;
            _mediator = mediator;
            // Registering lets the mediator route messages to methods marked with
            // MediatorMessageSink, such as GotoStyle.
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
            Style = new KombuchaStyle();
            StyleColors = new();
            // The fetch is asynchronous, so Styles stays null until SetKombuchaStyles runs in the
            // callback.
            GetStyles();
        }

        public DelegateCommand EditCultureSpecificNameCommand { get; set; }
        public DelegateCommand SaveCommand { get; set; }

        public KombuchaStyle Style
        {
            get => _kombuchaStyle;
            set
            {
                _kombuchaStyle = value;
                OnPropertyChanged(() => Style);
            }
        }

        public ObservableCollection<KombuchaStyle> Styles
        {
            get => _styles;
            set
            {
                _styles = value;
                OnPropertyChanged(() => Styles);
            }
        }

        public ObservableCollection<StyleListItem> ParentStyleList
        {
            get => _parentStyleList;
            set
            {
                _parentStyleList = value;
                OnPropertyChanged(() => ParentStyleList);
            }
        }

        public int SRM
        {
            get => _srm;
            set
            {
                _srm = value;
                OnPropertyChanged(() => SRM);
                // The SRM value is used as the index into the colour table, and the result is
                // written onto the current Style. Style is raised again so that bindings to its
                // colour refresh.
                Style.Color = _srmColors[_srm];
                OnPropertyChanged(() => Style);
            }
        }

        public bool LoadingKombuchaStyles
        {
            get => _loadingKombuchaStyles;
            set
            {
                _loadingKombuchaStyles = value;
                OnPropertyChanged(() => LoadingKombuchaStyles);
            }
        }

        public bool CanSave
        {
            get => _canSave;
            set
            {
                _canSave = value;
                OnPropertyChanged(() => CanSave);
            }
        }

        public StyleColors StyleColors { get; private set; }

        private void EditCultureSpecificName()
        {
            var cultureSpecificNames = new ObservableCollection<CultureSpecificValue>();
            // Copies the name dictionary into an editable list, so the dialog works on a copy
            // until it is confirmed.
            foreach (var name in Style.CultureSpecificStyleNames) cultureSpecificNames.Add(new CultureSpecificValue { Culture = name.Key, Value = name.Value });

            // Adds an empty row for the store's default culture override if that culture has no
            // name yet. Rows still empty on confirm are dropped again.
            if (!string.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride) &&
                cultureSpecificNames.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
                cultureSpecificNames.Add(new CultureSpecificValue { Culture = _currentLocalState.StoreLocation.DefaultCultureOverride, Value = string.Empty });


            var editNameWindow = new CultureSpecificNameWindow
            {
                DefaultName = Style.StyleName,
                CultureSpecificNames = cultureSpecificNames
            };

            var result = editNameWindow.ShowDialog();
            // Rebuilds the dictionary, skipping rows with a blank culture or value. For a repeated
            // culture the last row wins, so rows en:"A" then en:"B" give en:"B". Cancelling leaves
            // the names unchanged.
            if (result is true)
                Style.CultureSpecificStyleNames = editNameWindow.CultureSpecificNames.Where(cs => !string.IsNullOrEmpty(cs.Culture) && !string.IsNullOrEmpty(cs.Value)).GroupBy(cs => cs.Culture).ToDictionary(g => g.Key, g => g.Last().Value);
        }

        public void SaveStyle()
        {
            // Rows with a blank StyleId, such as newly added empty rows, are dropped, and the
            // remaining IDs are kept in list order.
            Style.ParentIds = ParentStyleList.Distinct().Where(ps => !string.IsNullOrEmpty(ps.StyleId)).Select(ps => ps.StyleId).ToList();
            if(Style.ParentIds.Count == 0)
            {
                MessageBox.Show("A style must have at least one parent style.", "Kombucha Styles", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // The comparison uses trimmed names and is case-sensitive. It skips the style itself
            // by Id, so re-saving an existing style is allowed.
            if (Styles.Any(s => s.StyleName.Trim() == Style.StyleName.Trim() && s.Id != Style.Id))
            {
                MessageBox.Show("This style already exists.", "Kombucha Styles", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            foreach (var styleId in Style.ParentIds)
            {
                var styleAcestorList = GetStyleAncestorList(styleId);
                // Prevents cycles: a parent may not be the style itself, and the style may not
                // appear among a parent's ancestors. A new style has a null Id, so only the direct
                // check can apply to it.
                if (styleId == Style.Id || (Style.Id != null && styleAcestorList.Contains(Style.Id)))
                {
                    MessageBox.Show("A style cannot be its own parent or ancestor.", "Kombucha Styles", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                // Rejects a parent that is already an ancestor of another chosen parent. For
                // example, with parents A and B where B's parent is A, B's ancestor list contains
                // A, so the save is refused.
                if(styleAcestorList.Any(pa => Style.ParentIds.Any(s => s == pa)))
                {
                    MessageBox.Show("This style contains redundent parent styles", "Kombucha Styles", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }
            // A blank name ends the save here without any message.
            if (!string.IsNullOrEmpty(Style.StyleName.Trim()))
            {
                // Disables saving until GotoStyle loads a style again.
                CanSave = false;
                Style.StyleName = Style.StyleName.Trim();
                Style.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                Style.UpdatedById = _currentLocalState.CurrentUser.Id;
                Style.DateUpdated = DateTime.Now;
                // Blocks until the post returns; the result is discarded.
                _ = _dashboardService.CallDashboardPostMethodSync("KombuchaStyle", Style); //intentionally ignoring return value as no callback
                OnPropertyChanged(() => Style);
                // Broadcasts the saved instance so other view models can refresh.
                _mediator.NotifyColleagues("updatebeveragestyle", Style);
            }
            
        }

        private void GetStyles()
        {
            LoadingKombuchaStyles = true;
            // Casting the result to dynamic binds the call to SetKombuchaStyles at run time, with
            // the received object as its argument.
            _dashboardService.CallDashboardGetMethod("KombuchaStyle", typeof(IEnumerable<KombuchaStyle>), o => { SetKombuchaStyles((dynamic)o); }, "");
        }

        private void SetKombuchaStyles(IEnumerable<KombuchaStyle> kombuchaStyles)
        {
            // Styles are sorted by name for display.
            Styles = new ObservableCollection<KombuchaStyle>(kombuchaStyles.OrderBy(b => b.StyleName));
            LoadingKombuchaStyles = false;
        }

        [MediatorMessageSink("selectbeveragestyle", ParameterType = typeof(KombuchaStyle))]
        public void GotoStyle(KombuchaStyle kombuchaStyle)
        {
            try
            {
                // Assigns the received instance itself, so edits change the sender's object
                // directly.
                Style = kombuchaStyle;
                ParentStyleList = new ObservableCollection<StyleListItem>();
                // Throws if ParentIds is null; the catch below rethrows the exception unchanged.
                foreach (var styleId in kombuchaStyle.ParentIds) ParentStyleList.Add(new StyleListItem() { StyleId = styleId });
                CanSave = true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Collects ancestor IDs depth-first by looking each ID up in Styles. For C with parents
        /// [B], where B has parents [A], the result is [B, A]. IDs not found in Styles, and the
        /// style being edited, are not expanded, though the ID itself is still listed by its
        /// caller.
        /// </summary>
        private List<string> GetStyleAncestorList(string styleId)
        {
            var parents = new List<string>();
            var style = Styles.FirstOrDefault(s => s.Id == styleId);
            if (style != null && style.Id != Style.Id)
            {
                if (style.ParentIds != null)
                {
                    foreach (var parentId in style.ParentIds)
                    {
                        parents.Add(parentId);
                        parents.AddRange(GetStyleAncestorList(parentId));
                    }
                }
            }

            return parents;
        }

        /// <summary>
        /// Wraps one parent ID so each row of the parent list can be bound and edited separately.
        /// </summary>
        public class StyleListItem
        {
            public string StyleId { get; set; }
        }
    }
}
