/*
 * Edits one cider style at a time for the view bound to it. GotoStyle runs on the mediator message
 * "selectbeveragestyle", makes that style current and copies its ParentIds into ParentStyleList,
 * which the view edits row by row. The full style list is requested from the dashboard service at
 * construction. SaveStyle uses it to reject duplicate names, self-parenting, ancestry loops and
 * redundant parents. A save that passes every check posts the style through the synchronous call
 * and sends "updatebeveragestyle" to the other mediator colleagues.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.CiderModels;
using ZalroDex.Operation.Controls;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Models;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using WPF.MVVMFramework;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
#endregion

namespace ZalroDex.Operation.ViewModels.CiderViewModels
{
    [ExportViewModel("CiderStyleViewModel")]
    public class CiderStyleViewModel : NotifyPropertyChangedBase
    {
        static readonly ILog Log = LogManager.GetLogger(typeof(CiderStyleViewModel));
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        /// <summary>
        /// Indexed by the SRM value; the result becomes Style.Color in the SRM setter.
        /// </summary>
        private readonly SRMColors _srmColors = new SRMColors();

        private CiderStyle _ciderStyle;
        private IEnumerable<CiderStyle> _styles;
        private ObservableCollection<StyleListItem> _parentStyleList;

        /// <summary>
        /// Wraps one parent id so the view can bind and edit each parent row; SaveStyle skips rows
        /// whose StyleId is left empty.
        /// </summary>
        public class StyleListItem
        {
            public string StyleId { get; set; }
        }

        private int _srm;
        private bool _canSave;
 
        [ImportingConstructor]
        public CiderStyleViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // The relative file name resolves against the process's current working directory, not
            // the executable's folder.
            log4net.Config.XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            EditCultureSpecificNameCommand = new DelegateCommand(EditCultureSpecificName); 
            SaveCommand = new DelegateCommand(SaveStyle);
            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);

            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            // Style gets a blank CiderStyle before any "selectbeveragestyle" message arrives, so
            // the SRM setter, which writes Style.Color, has an object to work on.
            Style = new CiderStyle();
            StyleColors = new StyleColors();

            GetStyles();
        }

        public DelegateCommand EditCultureSpecificNameCommand { get; set; }
        public DelegateCommand SaveCommand { get; set; }

        public CiderStyle Style
        {
            get { return _ciderStyle; }
            set
            {
                _ciderStyle = value;
                OnPropertyChanged(() => Style);
            }
        }

        public IEnumerable<CiderStyle> Styles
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
                // Setting SRM overwrites the current style's colour with the entry at that index.
                // It then raises Style's change so bindings to the colour refresh; Style must not
                // be null here.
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

        /// <summary>
        /// Builds the dialog rows from Style.CultureSpecificStyleNames. When the store has a
        /// default culture override that has no row yet, a blank row for that culture is added so
        /// the user can fill it in.
        /// </summary>
        private void EditCultureSpecificName()
        {
            ObservableCollection<CultureSpecificValue> cvalues =
                new ObservableCollection<CultureSpecificValue>();
            foreach (KeyValuePair<string, string> item in Style.CultureSpecificStyleNames)
            {
                cvalues.Add(new CultureSpecificValue {Culture = item.Key, Value = item.Value});
            }

            if (!String.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride) &&
                cvalues.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
            {
                cvalues.Add(new CultureSpecificValue
                {
                    Culture = _currentLocalState.StoreLocation.DefaultCultureOverride,
                    Value = String.Empty
                });
            }

            var cultureSpecificName = new CultureSpecificNameWindow
            {
                DefaultName = Style.StyleName,
                CultureSpecificNames = cvalues
            };

            // Only an OK result writes back. Rows with an empty culture or value are dropped, and
            // for a repeated culture the last row wins, e.g. rows fr=A and fr=B give {fr: B}.
            // Cancel leaves the names as they were.
            if (cultureSpecificName.ShowDialog() == true)
            {
                Style.CultureSpecificStyleNames = cultureSpecificName.CultureSpecificNames
                        .Where(cs => !String.IsNullOrEmpty(cs.Culture) && !String.IsNullOrEmpty(cs.Value))
                        .GroupBy(cs=>cs.Culture).ToDictionary(g=>g.Key, g=>g.Last().Value);
            }
        }

        public void SaveStyle()
        {

            // The non-blank ids from the edited rows replace Style.ParentIds before any check
            // runs, so they stay replaced even when a check below stops the save.
            Style.ParentIds =
                ParentStyleList.Distinct().Where(ps => !String.IsNullOrEmpty(ps.StyleId)).Select(ps => ps.StyleId).ToList<string>();

            if (Style.ParentIds.Count == 0)
            {
                MessageBox.Show("A style must have at least one parent style.", 
                    "Cider Styles", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Names are compared after trimming and with case mattering. The style's own Id is
            // excluded, so re-saving an existing style does not clash with itself; " Dry " clashes
            // with another style's "Dry", but "dry" does not.
            if (
                Styles.Any(s => s.StyleName.Trim() == Style.StyleName.Trim() && s.Id != Style.Id)
                )
            {
                MessageBox.Show("This style already exists.", "Cider Styles", MessageBoxButton.OK,
                                MessageBoxImage.Exclamation);
                return;
            }

            // Ancestors come from the stored ParentIds in Styles, not the edited rows. Example:
            // saving C with parents A and B, where stored B has parent A, gives B's ancestors [A];
            // A is also listed, so the redundant-parent message appears.
            foreach (string styleParent in Style.ParentIds)
            {
                List<string> ansc = GetStyleAncestorList(styleParent);
                if (styleParent == Style.Id || ansc.Contains(Style.Id))
                {
                    MessageBox.Show("A style cannot be its own parent or ancestor.", "Cider Styles", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                if (ansc.Any(pa => Style.ParentIds.Any(s => s == pa)))
                {
                    MessageBox.Show("This style contains redundent parent styles", "Cider Styles",
                                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }

            // A name that is blank after trimming passes the checks above but is not saved, and no
            // message is shown.
            if (!string.IsNullOrEmpty(Style.StyleName.Trim()))
            {
                // CanSave stays false after the post until GotoStyle sets it true again.
                CanSave = false;
                Style.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                Style.UpdatedById = _currentLocalState.CurrentUser.Id;
                Style.DateUpdated = DateTime.Now;
                _dashboardService.CallDashboardPostMethodSync("CiderStyle", Style);
                OnPropertyChanged(() => Style);
                _mediator.NotifyColleagues("updatebeveragestyle", Style);
            }
        }

        /// <summary>
        /// Styles stays null until the callback passed here runs; SaveStyle and
        /// GetStyleAncestorList both read it.
        /// </summary>
        private void GetStyles()
        {
            _dashboardService.CallDashboardGetMethod("CiderStyle", typeof(IEnumerable<CiderStyle>),
                o => SetCiderStyles((IEnumerable<CiderStyle>) o),"");
        }

        private void SetCiderStyles(IEnumerable<CiderStyle> ciderStyles)
        {
            Styles = new ObservableCollection<CiderStyle>(ciderStyles.OrderBy(b=>b.StyleName));
        }

        [MediatorMessageSink("selectbeveragestyle", ParameterType = typeof(CiderStyle))]
        public void GotoStyle(CiderStyle ciderStyle)
        {
            Style = ciderStyle;

            // A fresh collection is built for each selected style. Edits to its rows reach
            // ciderStyle.ParentIds only when SaveStyle writes them back.
            ParentStyleList = new ObservableCollection<StyleListItem>();
            foreach (string parId in ciderStyle.ParentIds)
            {
                ParentStyleList.Add(new StyleListItem { StyleId = parId });
            }


            CanSave = true;
        }

        /// <summary>
        /// Walks depth first, adding each parent and then that parent's ancestors. Example: D has
        /// parents [B] and B has parents [A], so D yields [B, A]. An id not found in Styles adds
        /// nothing further. The walk does not follow the stored parents of the style being edited.
        /// An ancestor reached by two paths appears twice.
        /// </summary>
        private List<string> GetStyleAncestorList(string styleId)
        {
            var ret = new List<string>();

            var curStyle = Styles.FirstOrDefault(s => s.Id == styleId);
            if (curStyle != null && curStyle.Id != Style.Id && curStyle.ParentIds != null)
            {

                foreach (var pid in curStyle.ParentIds)
                {
                    ret.Add(pid);
                    ret.AddRange(GetStyleAncestorList(pid));
                }
            }
            return ret;
        }
    }
}
