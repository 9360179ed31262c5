/*
 * Lets a beverage editor pick its style from the loaded Styles list, and open the style window to
 * create or change one. Selected copies the beverage's style into Style, and Saving copies it
 * back, so a new choice reaches the beverage only on save. Each style command builds a new window,
 * hands it the style through the mediator and shows it modally. StylesLoaded then selects the
 * saved style again and closes the window.
 */
using System;
using System.Linq;
using System.Windows;
using log4net;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.Contracts;
using ZalroDex.Common.Models;
using ZalroDex.Services.ServiceInterfaces;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// A beverage editor whose style is chosen as Style and can be added or edited in the type's
    /// style window ("selectbeveragestyle"); the subclass sinks "updatebeveragestyle" into GetStyles.
    /// </summary>
    public abstract class StyleChoiceBeverageEditorViewModel<TBeverage, TStyle, TStyleWindow> : StyledBeverageEditorViewModel<TBeverage, TStyle>
        where TBeverage : Beverage where TStyle : BeverageStyle, new() where TStyleWindow : Window, new()
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(StyleChoiceBeverageEditorViewModel<TBeverage, TStyle, TStyleWindow>));

        private TStyle _style;
        private TStyleWindow _styleWindow;

        protected StyleChoiceBeverageEditorViewModel(IDashboardService dashboardService, IMediator mediator, string propertyName, string caption)
            : base(dashboardService, mediator, propertyName, caption)
        {
            NewStyleCommand = new DelegateCommand(NewStyle);
            EditStyleCommand = new DelegateCommand(EditStyle);
        }

        public DelegateCommand NewStyleCommand { get; set; }
        public DelegateCommand EditStyleCommand { get; set; }

        public TStyle Style
        {
            get { return _style; }
            set
            {
                _style = value;
                OnPropertyChanged(() => Style);
            }
        }

        /// <summary>
        /// The type's own style field of the beverage.
        /// </summary>
        protected abstract TStyle BeverageStyle { get; set; }

        /// <summary>
        /// A null Style counts as no style, and EditStyle does nothing in that case.
        /// </summary>
        protected override bool HasStyle => Style != null;

        protected override void Selected()
        {
            Style = BeverageStyle;
        }

        protected override void Saving()
        {
            BeverageStyle = Style;
        }

        protected override void StylesLoaded(TStyle selectedStyle)
        {
            // A saved style is selected again from the reloaded list, by Id or, when new, by name.
            if (selectedStyle != null)
            {
                // A new style has no Id yet, so it is matched by name instead. Styles is in name
                // order, so LastOrDefault takes the last of any equal names. If nothing matches,
                // Style becomes null.
                Style = selectedStyle.Id != null
                    ? Styles.FirstOrDefault(s => s.Id == selectedStyle.Id)
                    : Styles.LastOrDefault(s => s.StyleName == selectedStyle.StyleName);
            }

            // The window is closed only while it is still showing, which ends the ShowDialog call
            // in NewStyle or EditStyle.
            if (_styleWindow != null && _styleWindow.IsVisible)
            {
                _styleWindow.Close();
            }
        }

        private void NewStyle()
        {
            // The new style records who added it and when, but has no Id, and StylesLoaded relies
            // on that.
            var style = new TStyle
            {
                AddedBy = _currentLocalState.CurrentUser.DisplayName,
                AddedById = _currentLocalState.CurrentUser.Id,
                DateAdded = DateTime.Now
            };

            _styleWindow = new TStyleWindow();
            // The message goes out before ShowDialog, because ShowDialog blocks until the window
            // closes.
            _mediator.NotifyColleagues("selectbeveragestyle", style);
            _styleWindow.ShowDialog();
        }

        private void EditStyle()
        {
            if (Style == null) return;

            _styleWindow = new TStyleWindow();
            _mediator.NotifyColleagues("selectbeveragestyle", Style);
            _styleWindow.ShowDialog();
        }
    }
}
