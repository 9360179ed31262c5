/*
 * Computes keg carbonation for a selected tap and beverage by solving one of three linked values
 * (CO2 content, gas pressure or CO2 blend percentage) from the others. Mediator messages fill the
 * inputs: a menu-item message supplies the tap's settings, and a beverage message supplies units,
 * altitude, ABV, final gravity, a CO2 floor and the style's ideal range. Each numeric input setter
 * calls PerformCalculation, which dispatches on SolveFor; Pressure, Blend and Co2Content skip the
 * call while they are the value being solved for. The chosen calculator writes its result back
 * through that value's setter. SaveTapInfo posts the displayed temperature, pressure and blend
 * onto the tap and restores them if posting throws.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using ZalroDex.Common;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.BeerModels;
using ZalroDex.Operation.LocalState;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using MenuItem = ZalroDex.Common.Models.MenuItem;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("IdealTapPressureViewModel")]
    public class IdealTapPressureViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(IdealTapPressureViewModel));
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly string _userName;
        private readonly CurrentLocalState _currentLocalState;
        private double _initialKegLevel;
        private double _originalLossAmount;
        private const double TOLERANCE = 0.000001;

        private Tap _currentTap;
        private MenuItem _currentMenuItem;

        private string _solveFor;
        private string _tapName;
        private string _beverageName;
        private string _beverageStyle;
        private double _temperature;
        private double _altitude;
        private double _abv;
        private double _finalGravity;
        private double _pressure;
        private double _blend;
        /// <summary>
        /// Held in display units: volumes of CO2 for an imperial store, g/L for a metric one.
        /// </summary>
        private double _co2Content;
        /// <summary>
        /// A floor in volumes that CalculateCo2Content never goes below; GotoBeverage sets it from
        /// the beverage's CO2 content.
        /// </summary>
        private double _minCo2Content = 0.0;
        /// <summary>
        /// Default ideal range in volumes, used until a beverage style supplies positive bounds.
        /// </summary>
        private double _idealLowCo2Content = 2.04;
        private double _idealHighCo2Content = 2.41;
        private bool _inRange;

        private string _temperatureUnits;
        private string _altitudeUnits;
        private string _pressureUnits;
        private string _co2Units;

        [ImportingConstructor]
        public IdealTapPressureViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // Loads log4net settings from the named file, resolved against the working directory,
            // on each construction.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;

            // Registering lets the mediator deliver selectmenuitem and selectbeverage messages to
            // the sink methods below.
            _mediator.Register(this);

            // Must be set before any calculation runs, because the unit helpers and the InRange
            // check read the store location through it.
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
            // These defaults run no calculation yet: _solveFor is still null, so
            // PerformCalculation's switch matches no case.
            Temperature = 38.0;
            FinalGravity = 1.015;
            Blend = 100.0;
            Pressure = 20.0;

            _userName =
                _currentLocalState.CurrentUser.DisplayName;

            SaveCommand = new DelegateCommand(SaveTapInfo);
            SolveForCO2Command = new DelegateCommand(SolveForCo2);
            SolveForPressureCommand = new DelegateCommand(SolveForPressure);
            SolveForBlendCommand = new DelegateCommand(SolveForBlend);
            // Assigned last so the first calculation sees every default; for an imperial store
            // this gives about 3.61 volumes, as traced at CalculateCo2Content.
            SolveFor = "CO2Content";
        }

        public DelegateCommand SaveCommand
        {
            get;
            set;
        }

        public DelegateCommand SolveForCO2Command
        {
            get;
            set;
        }

        public DelegateCommand SolveForPressureCommand
        {
            get;
            set;
        }

        public DelegateCommand SolveForBlendCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Changing the target recalculates it at once from the current inputs; any string other
        /// than the three case labels leaves all values unchanged.
        /// </summary>
        public string SolveFor
        {
            get { return _solveFor; }
            set
            {
                _solveFor = value;
                OnPropertyChanged(() => SolveFor);
                PerformCalculation();
            }
        }

        public string TapName
        {
            get { return _tapName; }
            set
            {
                _tapName = value;
                OnPropertyChanged(() => TapName);
            }
        }

        public string BeverageName
        {
            get { return _beverageName; }
            set
            {
                _beverageName = value;
                OnPropertyChanged(() => BeverageName);
            }
        }

        public string BeverageStyle
        {
            get { return _beverageStyle; }
            set
            {
                _beverageStyle = value;
                OnPropertyChanged(() => BeverageStyle);
            }
        }

        public double Temperature
        {
            get { return _temperature; }
            set
            {
                _temperature = value;
                OnPropertyChanged(() => Temperature);
                PerformCalculation();
            }
        }

        public double Altitude
        {
            get { return _altitude; }
            set
            {
                _altitude = value;
                OnPropertyChanged(() => Altitude);
                PerformCalculation();
            }
        }

        public double Abv
        {
            get { return _abv; }
            set
            {
                _abv = value;
                OnPropertyChanged(() => Abv);
                PerformCalculation();
            }
        }

        public double FinalGravity
        {
            get { return _finalGravity; }
            set
            {
                _finalGravity = value;
                OnPropertyChanged(() => FinalGravity);
                PerformCalculation();
            }
        }

        public double Pressure
        {
            get { return _pressure; }
            set
            {
                _pressure = value;
                OnPropertyChanged(() => Pressure);
                // Skipped when Pressure is the target, because CalculatePressure assigns through
                // this setter and would otherwise call itself without end.
                if (_solveFor != "Pressure")
                    PerformCalculation();
            }
        }

        public double Blend
        {
            get { return _blend; }
            set
            {
                _blend = value;
                OnPropertyChanged(() => Blend);
                // Same guard as Pressure, since CalculateBlend writes its result here.
                if (_solveFor != "Blend")
                    PerformCalculation();
            }
        }

        public double Co2Content
        {
            get { return _co2Content; }
            set
            {
                _co2Content = value;
                OnPropertyChanged(() => Co2Content);
                // When CO2 content is the target, CalculateCo2Content writes here and a
                // recalculation would recurse; when it is an input, editing it re-solves Pressure
                // or Blend.
                if (_solveFor != "CO2Content")
                    PerformCalculation();
                // The bounds are in volumes, so the value is converted back first: in a metric
                // store 4.9 g/L / 1.96 = 2.5 volumes, above the default 2.41, so InRange is false.
                InRange = (_co2Content / GramsPerVolume >= _idealLowCo2Content) && (_co2Content / GramsPerVolume <= _idealHighCo2Content);
            }
        }

        public bool InRange
        {
            get { return _inRange; }
            set
            {
                _inRange = value;
                OnPropertyChanged(() => InRange);
            }
        }

        public string TemperatureUnits
        {
            get { return _temperatureUnits; }
            set
            {
                _temperatureUnits = value;
                OnPropertyChanged(() => TemperatureUnits);
            }
        }

        public string AltitudeUnits
        {
            get { return _altitudeUnits; }
            set
            {
                _altitudeUnits = value;
                OnPropertyChanged(() => AltitudeUnits);
            }
        }

        public string PressureUnits
        {
            get { return _pressureUnits; }
            set
            {
                _pressureUnits = value;
                OnPropertyChanged(() => PressureUnits);
            }
        }

        public string CO2Units
        {
            get { return _co2Units; }
            set
            {
                _co2Units = value;
                OnPropertyChanged(() => CO2Units);
            }
        }

        /// <summary>
        /// A menu item whose display detail isn't a Tap is ignored, and the current tap and menu
        /// item stay as they were. Each numeric assignment below triggers a recalculation through
        /// its setter.
        /// </summary>
        [MediatorMessageSink("selectmenuitem", ParameterType = typeof(MenuItem))]
        public void GotoMenuItem(MenuItem menuItem)
        {
            if (menuItem.MenuItemDisplayDetail is Tap)
            {
                _currentTap = (Tap)menuItem.MenuItemDisplayDetail;
                _currentMenuItem = menuItem;
                // A null DisplayGroup becomes " ", which Trim empties, so only the tap's display
                // name remains.
                TapName = (_currentTap.DisplayGroup + " ").Trim() + _currentTap.DisplayName;

                BeverageName = menuItem.MenuItemProductDetail.FullBeverageName;
                BeverageStyle = menuItem.MenuItemProductDetail.FullStyleName;

                // A tap temperature of zero or below keeps the current value, which is 38 after
                // construction.
                if (_currentTap.Temperature > 0)
                    Temperature = _currentTap.Temperature;

                // Missing tap values fall back to a pressure of 20 and a 100 percent CO2 blend,
                // the same defaults the constructor sets.
                Pressure = _currentTap.PSI ?? 20.0;
                Blend = _currentTap.CO2Mix ?? 100.0;
            }
            
        }

        /// <summary>
        /// Sets unit labels and altitude from the store, then the beverage inputs, then the ideal
        /// range, and finally re-checks InRange.
        /// </summary>
        [MediatorMessageSink("selectbeverage", ParameterType = typeof(Beverage))]
        public void GotoBeverage(Beverage beverage)
        {
            // The labels follow UseMetricUnits, and the calculations convert the metric values.
            TemperatureUnits = _currentLocalState.StoreLocation.UseMetricUnits ? "°C" : "°F";
            AltitudeUnits = _currentLocalState.StoreLocation.UseMetricUnits ? "m" : "ft";
            PressureUnits = _currentLocalState.StoreLocation.UseMetricUnits ? "bar" : "psi";
            CO2Units = _currentLocalState.StoreLocation.UseMetricUnits ? "g/L" : "v/v";  

            Altitude = _currentLocalState.StoreLocation.Altitude;

            if (beverage is Beer)
            {
                // A beer without an ABV counts as 0 and one without a final gravity as 1.015;
                // other beverage types keep the values already set.
                Abv = ((Beer) beverage).Abv ?? 0.0;
                FinalGravity = ((Beer)beverage).FinalGravity ?? 1.015;
            }

            // The beverage's CO2 content, in volumes, becomes both the floor and the starting
            // content in display units; in a metric store 2.2 volumes shows as 4.312 g/L.
            if (beverage.CO2Content != null)
            {
                _minCo2Content = (double) beverage.CO2Content;
                Co2Content = _minCo2Content * GramsPerVolume;
            }

            // Reset each time so that a style without positive bounds does not carry over the
            // previous beverage's range.
            _idealLowCo2Content = 2.04;
            _idealHighCo2Content = 2.41;

            if (beverage.BeverageStyle.RecommendedCO2ContentLow != null && ((double) beverage.BeverageStyle.RecommendedCO2ContentLow) > 0.0)
                _idealLowCo2Content = (double) beverage.BeverageStyle.RecommendedCO2ContentLow;

            if(beverage.BeverageStyle.RecommendedCO2ContentHigh != null && ((double) beverage.BeverageStyle.RecommendedCO2ContentHigh) > 0.0)
                _idealHighCo2Content = (double) beverage.BeverageStyle.RecommendedCO2ContentHigh;

            // Recomputed here because the range may have changed after the Co2Content setter last
            // evaluated InRange.
            InRange = (_co2Content / GramsPerVolume >= _idealLowCo2Content) && (_co2Content / GramsPerVolume <= _idealHighCo2Content);
        }

        /// <summary>
        /// Does nothing until a menu-item message has supplied both a tap and its menu item. Values
        /// are written as displayed, with no unit conversion, and the old ones are kept so that a
        /// thrown error can restore them.
        /// </summary>
        private void SaveTapInfo()
        {
            if (_currentTap != null && _currentMenuItem != null)
            {
                var oldTemperature = _currentTap.Temperature;
                var oldPsi = _currentTap.PSI;
                var oldCo2Mix = _currentTap.CO2Mix;
                var oldNitroMix = _currentTap.NitroMix;
                _currentTap.Temperature = Temperature;
                _currentTap.PSI = Pressure;
                _currentTap.CO2Mix = Blend;
                // Nitrogen takes the rest of the mix: a 70 percent CO2 blend saves 30 percent
                // nitro.
                _currentTap.NitroMix = 100 - Blend;

                try
                {
                    // Posts the tap first and the menu item second; updatetapstatus is sent only
                    // after both calls return without throwing.
                    _dashboardService.CallDashboardPostMethodSync("Tap", _currentTap);
                    _dashboardService.CallDashboardPostMethodSync("MenuItem", _currentMenuItem);
                    _mediator.NotifyColleagues("updatetapstatus", true);
                }
                catch (Exception ex)
                {
                    // Failures are logged and not rethrown; the user is shown a message and the
                    // local tap values are restored.
                    Log.Error("Error Saving Settings", ex);
                    _currentTap.Temperature = oldTemperature;
                    _currentTap.PSI = oldPsi;
                    _currentTap.CO2Mix = oldCo2Mix;
                    _currentTap.NitroMix = oldNitroMix;
                    MessageBox.Show("Error Saving Settings: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }               
            }
        }

        /// <summary>
        /// Selects the calculator by exact string match, so "CO2Content" needs its capitalised CO2
        /// while the property is named Co2Content.
        /// </summary>
        private void PerformCalculation()
        {
            switch (_solveFor)
            {
                case "CO2Content":
                    CalculateCo2Content();
                    break;
                case "Pressure":
                    CalculatePressure();
                    break;
                case "Blend":
                    CalculateBlend();
                    break;
            }
        }

        /// <summary>
        /// Handlers for the three solve commands; each assignment recalculates through the SolveFor
        /// setter.
        /// </summary>
        private void SolveForCo2()
        {
            SolveFor = "CO2Content";
        }

        private void SolveForPressure()
        {
            SolveFor = "Pressure";
        }

        private void SolveForBlend()
        {
            SolveFor = "Blend";
        }

        // A metric store enters °C, m and bar and reads g/L, as the labels show. The formulas work
        // in °F, ft, psi and volumes of CO2, as the style ranges and the beverage's CO2 content are
        // given (1 volume is 1.96 g/L).
        private bool Metric => _currentLocalState.StoreLocation.UseMetricUnits;
        /// <summary>
        /// In a metric store 20 °C becomes 68 °F; imperial values pass through unchanged.
        /// </summary>
        private double Fahrenheit => Metric ? Temperature * 9 / 5 + 32 : Temperature;
        /// <summary>
        /// In a metric store 1000 m becomes 3280.84 ft.
        /// </summary>
        private double Feet => Metric ? Altitude * 3.28084 : Altitude;
        /// <summary>
        /// Converts bar to psi, so 1.5 bar is about 21.76 psi; CalculatePressure divides by this
        /// factor to return bar.
        /// </summary>
        private double PsiPerPressureUnit => Metric ? 14.5038 : 1;
        private double GramsPerVolume => Metric ? 1.96 : 1;

        /// <summary>
        /// Works in volumes and converts to display units last. With the imperial defaults (20 psi,
        /// 0 ft, 38 °F, FG 1.015, ABV 0, blend 100) it gives 5.16 × 34.7 / 50.4 × 1.015 × 1 ≈ 3.61
        /// volumes. That is above the default high bound of 2.41, so InRange becomes false.
        /// Math.Max holds the result at or above _minCo2Content.
        /// </summary>
        private void CalculateCo2Content()
        {
            Co2Content = Math.Max(_minCo2Content, 5.16 * (Pressure * PsiPerPressureUnit + (Feet / 2000) + 14.7) / (Fahrenheit + 12.4) * (FinalGravity * (1 - ((double) Abv / 100))) * ((double) Blend / 100)) * GramsPerVolume;
        }

        /// <summary>
        /// Inverts the CO2 formula: step01 is the reciprocal of the whole pressure sum, so 1/step01
        /// minus the altitude term and 14.7 gives the gauge pressure. With the defaults and 3.606
        /// volumes, step01 ≈ 0.0288, 1/step01 ≈ 34.7, and the pressure comes back as 20 psi. No
        /// floor applies here.
        /// </summary>
        private void CalculatePressure()
        {
            var step01 = 5.16 / (Fahrenheit + 12.4) * (FinalGravity * (1 - ((double) Abv / 100))) * ((double) Blend / 100) / (Co2Content / GramsPerVolume);
            Pressure = ((1 / step01) - (Feet / 2000) - 14.7) / PsiPerPressureUnit;
        }

        /// <summary>
        /// step01 is the ratio of the CO2 that a 100 percent blend would give to the target
        /// content, so the blend is 100 / step01. With the defaults, a target of 3.606 volumes
        /// gives a ratio of 1 and a blend of 100, while 1.803 gives a ratio of 2 and a blend of 50.
        /// </summary>
        private void CalculateBlend()
        {
            var step01 = 5.16 * (Pressure * PsiPerPressureUnit + (Feet / 2000) + 14.7) / (Fahrenheit + 12.4) * (FinalGravity * (1 - ((double) Abv / 100))) / (Co2Content / GramsPerVolume);
            Blend = (100 / step01);
        }
    }

    
}
