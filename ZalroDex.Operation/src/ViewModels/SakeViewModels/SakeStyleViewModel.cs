/*
 * Edits one sake style against the full list of styles, which is fetched from the dashboard
 * service during construction. The style to edit arrives through the "selectbeveragestyle"
 * mediator message. GotoStyle then builds ParentStyleList, which the constructor leaves null, and
 * enables saving. SaveStyle reads that list and checks it against Styles, walking ancestry
 * recursively through each style's ParentIds. It then posts the style and broadcasts
 * "updatebeveragestyle" to other registered colleagues.
 */
namespace ZalroDex.Operation.ViewModels.SakeViewModels
{
    using ZalroDex.Common;
    using ZalroDex.Common.Models;
    using ZalroDex.Common.Models.SakeModels;
    using ZalroDex.Operation.Controls;
    using ZalroDex.Operation.LocalState;
    using ZalroDex.Services.ServiceInterfaces;
    using log4net;
    using log4net.Config;
    using Models;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using WPF.MVVMFramework;
    using WPF.MVVMFramework.Common;
    using WPF.MVVMFramework.Services.CommonServices;
    using WPF.MVVMFramework.Services.Contracts;
    using WPF.MVVMFramework.ViewModelLocator;

    [ExportViewModel("SakeStyleViewModel")]
    public class SakeStyleViewModel : NotifyPropertyChangedBase
    {
        #region Constants

        private static readonly ILog Log = LogManager.GetLogger(
            typeof(SakeStyleViewModel));

        #endregion

        #region Member Variables

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private SakeStyle _sakeStyle;
        private IEnumerable<SakeStyle> _styles;
        private ObservableCollection<StyleListItem> _parentStyleList;
        private bool _canSave;

        #endregion

        #region Constructors

        /// <summary>
        /// MEF calls this constructor and supplies the dashboard service and mediator.
        /// </summary>
        [ImportingConstructor]
        public SakeStyleViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // The log4net config path is relative, so it resolves against the process's current
            // directory on every construction.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            EditCultureSpecificNameCommand = new DelegateCommand(EditCultureSpecificName);
            SaveCommand = new DelegateCommand(SaveStyle);
            _dashboardService = dashboardService;
            _mediator = mediator;
            // Registration lets the mediator route messages to sink methods here, such as
            // GotoStyle.
            _mediator.Register(this);

            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
            Style = new SakeStyle();
            StyleColors = new StyleColors();

            // The result comes back through the callback passed in GetStyles, and Styles stays
            // null until that callback runs.
            GetStyles();
        }

        #endregion

        #region Public Properties

        public DelegateCommand EditCultureSpecificNameCommand { get; set; }

        public DelegateCommand SaveCommand { get; set; }

        public SakeStyle Style
        {
            get => _sakeStyle;
            set
            {
                _sakeStyle = value;
                OnPropertyChanged(() => Style);
            }
        }

        public IEnumerable<SakeStyle> Styles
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

        public bool CanSave
        {
            get => _canSave;
            set
            {
                _canSave = value;
                OnPropertyChanged(() => CanSave);
            }
        }

        /// <summary>
        /// Assigned once in the constructor; the private setter keeps views from replacing it.
        /// </summary>
        public StyleColors StyleColors { get; private set; }

        #endregion

        #region Private Methods

        /// <summary>
        /// Copies the style's names into editable rows. A blank row is added for the store's
        /// default culture override when one is set and no row has it yet. For example, names {fr:
        /// X} with override "de" give rows fr=X and de="".
        /// </summary>
        private void EditCultureSpecificName()
        {
            var names = new ObservableCollection<CultureSpecificValue>();
            foreach (var styleName in Style.CultureSpecificStyleNames)
            {
                names.Add(new CultureSpecificValue
                {
                    Culture = styleName.Key,
                    Value = styleName.Value
                });
            }

            if (!string.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride) &&
                names.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
            {
                names.Add(new CultureSpecificValue
                {
                    Culture = _currentLocalState.StoreLocation.DefaultCultureOverride,
                    Value = string.Empty
                });
            }

            var cultureSpecificNameWindow = new CultureSpecificNameWindow
            {
                DefaultName = Style.StyleName, 
                CultureSpecificNames = names
            };

            var dialogResult = cultureSpecificNameWindow.ShowDialog();
            // ShowDialog returns a nullable bool; null or false means the dialog was cancelled, so
            // the names stay unchanged.
            if (dialogResult != null && (bool)dialogResult)
            {
                // Rows missing a culture or a value are discarded. When two rows share a culture,
                // the last one is kept.
                Style.CultureSpecificStyleNames = cultureSpecificNameWindow.CultureSpecificNames.Where(
                    cs => !string.IsNullOrEmpty(cs.Culture) &&
                          !string.IsNullOrEmpty(cs.Value)).GroupBy(cs => cs.Culture)
                    .ToDictionary(g => g.Key, g => g.Last().Value);
            }
        }

        public void SaveStyle()
        {
            // Distinct compares StyleListItem instances by reference, since the class defines no
            // equality. Two rows with the same StyleId therefore both survive here. Rows with
            // empty ids, such as blank UI rows, are dropped.
            Style.ParentIds =
                ParentStyleList.Distinct().Where(ps => !string.IsNullOrEmpty(ps.StyleId)).Select(
                    ps => ps.StyleId).ToList();

            // Checks run in order: at least one parent, then a unique trimmed name among the other
            // styles, then ancestry per parent. The Id comparison in the name check lets a style
            // be re-saved under its own name.
            if (Style.ParentIds.Count == 0)
            {
                MessageBox.Show(
                    "A style must have at least one parent style.", "Sake Styles", MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
            }
            else if (Styles.Any(
                s => s.StyleName.Trim() == Style.StyleName.Trim() && s.Id != Style.Id))
            {
                MessageBox.Show("This style already exists.", "Sake Styles", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                foreach (var id in Style.ParentIds)
                {
                    // The ancestor list of each chosen parent is rebuilt from Styles on every
                    // iteration.
                    var ancestors = GetStyleAncestorList(id);
                    if (id == Style.Id || ancestors.Contains(Style.Id))
                    {
                        MessageBox.Show("A style cannot be its own parent or ancestor.", "Sake Styles", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                    // This rejects a parent that is already reachable through another chosen
                    // parent. For example, parents [A, B] where B's parents include A:
                    // ancestors(B) contains A, so the save is refused.
                    if (ancestors.Any(pa => Style.ParentIds.Any(s => s == pa)))
                    {
                        MessageBox.Show(
                            "This style contains redundent parent styles", "Sake Styles", MessageBoxButton.OK, MessageBoxImage.Exclamation);

                        return;
                    }
                }

                // A name that is blank after trimming passes every check above but is silently not
                // saved.
                if (!string.IsNullOrEmpty(Style.StyleName.Trim()))
                {
                    // Saving stays disabled after a post until GotoStyle receives a style again.
                    CanSave = false;
                    Style.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                    Style.UpdatedById = _currentLocalState.CurrentUser.Id;
                    Style.DateUpdated = DateTime.Now;

                    // The post completes synchronously before the change notification and the
                    // broadcast below.
                    _dashboardService.CallDashboardPostMethodSync("SakeStyle", Style);

                    OnPropertyChanged(() => Style);
                    _mediator.NotifyColleagues("updatebeveragestyle", Style);
                }
            }
        }

        private void GetStyles()
        {
            // The dynamic cast makes the runtime bind the result to SetSakeStyles'
            // IEnumerable<SakeStyle> parameter. A result of any other type fails at that call.
            _dashboardService.CallDashboardGetMethod(
                "SakeStyle", typeof(IEnumerable<SakeStyle>), o => { SetSakeStyles((dynamic)o); }, "");
        }

        private void SetSakeStyles(IEnumerable<SakeStyle> sakeStyles)
        {
            // Styles are ordered by name and wrapped in an ObservableCollection, though the
            // property is typed as IEnumerable.
            Styles = new ObservableCollection<SakeStyle>(sakeStyles.OrderBy(b => b.StyleName));
        }

        #endregion

        #region Mediator Message Sinks

        [MediatorMessageSink("selectbeveragestyle", ParameterType = typeof(SakeStyle))]
        public void GotoStyle(SakeStyle sakeStyle)
        {
            // The message's object itself becomes Style, so edits made here change that same
            // instance wherever else it is held.
            Style = sakeStyle;
            ParentStyleList = new ObservableCollection<StyleListItem>();
            foreach (var parentId in sakeStyle.ParentIds)
            {
                ParentStyleList.Add(new StyleListItem { StyleId = parentId });
            }

            CanSave = true;
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Returns a depth-first list of ancestor ids and can contain duplicates. Recursion stops
        /// at ids missing from Styles, at styles without parents, and at the edited style's stored
        /// entry, so its stored parents are never followed. For example, C→[B], B→[A], A→none gives
        /// ancestors(C) = [B, A].
        /// </summary>
        private List<string> GetStyleAncestorList(string styleId)
        {
            var ancestors = new List<string>();

            var style = Styles.FirstOrDefault(s => s.Id == styleId);
            if (style?.ParentIds != null && style.Id != Style.Id)
            {
                foreach (var parentId in style.ParentIds)
                {
                    ancestors.Add(parentId);
                    ancestors.AddRange(GetStyleAncestorList(parentId));
                }
            }

            return ancestors;
        }

        #endregion

        #region StyleListItem

        /// <summary>
        /// A row wrapping one parent id so ParentStyleList can be edited through bindings;
        /// instances compare by reference.
        /// </summary>
        public class StyleListItem
        {
            #region Public Properties

            public string StyleId { get; set; }

            #endregion
        }

        #endregion
    }
}
