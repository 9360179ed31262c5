using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using log4net;
using WPF.MVVMFramework.Services.Contracts;
using ZalroDex.Common.Models;
using ZalroDex.Services.ServiceInterfaces;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// A beverage editor that offers the type's styles, loaded from the route named after the
    /// beverage's property with "Style" added, in name order.
    /// </summary>
    public abstract class StyledBeverageEditorViewModel<TBeverage, TStyle> : BeverageEditorViewModel<TBeverage>
        where TBeverage : Beverage where TStyle : BeverageStyle
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(StyledBeverageEditorViewModel<TBeverage, TStyle>));

        private readonly string _styleRoute;
        private ObservableCollection<TStyle> _styles;

        protected StyledBeverageEditorViewModel(IDashboardService dashboardService, IMediator mediator, string propertyName, string caption)
            : base(dashboardService, mediator, propertyName, caption)
        {
            _styleRoute = propertyName + "Style";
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

        protected void GetStyles(TStyle selectedStyle)
        {
            _dashboardService.CallDashboardGetMethod(_styleRoute, typeof(IEnumerable<TStyle>),
                o => SetStyles((IEnumerable<TStyle>)o, selectedStyle));
        }

        private void SetStyles(IEnumerable<TStyle> styles, TStyle selectedStyle)
        {
            Styles = new ObservableCollection<TStyle>(styles.OrderBy(s => s.StyleName));
            StylesLoaded(selectedStyle);
        }

        /// <summary>
        /// Called once the styles are loaded, with the style that asked for them, if any.
        /// </summary>
        protected virtual void StylesLoaded(TStyle selectedStyle)
        {
        }
    }
}
