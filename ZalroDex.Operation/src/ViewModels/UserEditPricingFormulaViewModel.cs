/*
 * Lets a user edit the numeric inputs of a JavaScript pricing formula without editing the script
 * text. The formula arrives through a mediator message and is run in a Jint engine. Its global
 * surfacedVariables string names which globals to show, and their numeric values become editable
 * rows. Saving rewrites each shown variable's declaring line with its current value and joins the
 * lines back with CRLF. It then sends the new formula through the mediator and toggles CloseWindow
 * for the view. UsePricingFormula must run before saving, since saving reads both the formula and
 * the list that call builds.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Utilities;
using ZalroDex.Services.ServiceInterfaces;
using ZalroDex.Services.Services;
using Jint;
using log4net;
using log4net.Config;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("UserEditPricingFormulaViewModel")]
    public class UserEditPricingFormulaViewModel : NotifyPropertyChangedBase
    {
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;

        private string _pricingFormula;
        private ObservableCollection<SurfacedVariable> _surfacedVariables;

        private static readonly ILog Log = LogManager.GetLogger(typeof(UserEditPricingFormulaViewModel));
        private bool _closeWindow;

        public ObservableCollection<SurfacedVariable> SurfacedVariables
        {
            get { return _surfacedVariables; }
            set
            {
                _surfacedVariables = value;
                OnPropertyChanged(() => SurfacedVariables);
            }
        }

        public bool CloseWindow
        {
            get { return _closeWindow; }
            set
            {
                _closeWindow = value;
                OnPropertyChanged(() => CloseWindow);
            }
        }

        [ImportingConstructor]
        public UserEditPricingFormulaViewModel(IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            SaveCommand = new DelegateCommand(SaveFormula);
        }

        /// <summary>
        /// Each "usepricingformula" message replaces the formula and rebuilds the variable list
        /// from scratch.
        /// </summary>
        [MediatorMessageSink("usepricingformula", ParameterType = typeof (string))]
        public void UsePricingFormula(string pricingFormula)
        {
            _pricingFormula = pricingFormula;
            GetVariables();
        }

        public DelegateCommand SaveCommand { get; set; }

        private void GetVariables()
        {
            // A new collection each time, so rows from an earlier formula do not remain; assigning
            // through the property raises change notification.
            SurfacedVariables = new ObservableCollection<SurfacedVariable>();
            var engine = new Engine();

            try
            {
                // A script error is ignored here, and the reads below use whatever the engine
                // holds afterwards.
                engine.Execute(_pricingFormula);
            }
            catch (Exception)
            {
            }

            // surfacedVariables is read as one comma-separated string of triples (name, readable
            // name, type), so "rate,Rate,number,qty,Quantity,int" gives two variables. Integer
            // division drops leftover parts: seven parts still make two variables.
            var variables = Convert.ToString(engine.GetValue("surfacedVariables")).Split(',');
            var numberOfVariables = variables.Length/3;

            for (var i = 0; i < numberOfVariables; i++)
            {
                var surfacedVariable = new SurfacedVariable
                {
                    VariableName = variables[i*3],
                    ReadableName = variables[i*3 + 1],
                    VariableType = variables[i*3 + 2]
                };

                // A global that is missing or not a number, as after a script error, is not listed,
                // so saving leaves its line as it is.
                var value = engine.GetValue(surfacedVariable.VariableName);
                if (!value.IsNumber()) continue;
                surfacedVariable.Value = value.AsNumber();
                SurfacedVariables.Add(surfacedVariable);
            }
        }

        private void SaveFormula()
        {
            // CRLF, CR and LF line endings all split the formula into its lines.
            var formulaBlocks = _pricingFormula.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');

            foreach (var surfacedVariable in SurfacedVariables)
            {
                var variableName = surfacedVariable.VariableName;
                // The line declaring this very name; only the first such line is used.
                var formulaLineObj = formulaBlocks.FirstOrDefault(l => Regex.IsMatch(l, "^var " + Regex.Escape(variableName) + @"\b"));

                // The line must start exactly with "var " and the name, followed by a word
                // boundary. For rate, "var rate = 1.5;" matches but "var rate2 = 1;" does not. An
                // indented line or one using let is not matched and stays unchanged.
                if (!string.IsNullOrEmpty(formulaLineObj))
                {
                    // IndexOf returns the first entry equal to that text, which is the same line
                    // FirstOrDefault found.
                    var index = Array.IndexOf(formulaBlocks, formulaLineObj);
                    // The whole line is replaced, so anything after the declaration on it is
                    // dropped. Invariant culture keeps a dot decimal, so 1.5 is written as "var
                    // rate = 1.5;" in any locale.
                    var newLineText = "var " + variableName + " = " + surfacedVariable.Value.ToString(CultureInfo.InvariantCulture) + ";";
                    formulaBlocks[index] = newLineText;
                }
            }

            var sb = new System.Text.StringBuilder();
            foreach (var line in formulaBlocks)
            {
                // Every line, the last included, gets CRLF. A formula ending in a line break
                // splits with an empty last entry, so "a\n" becomes "a\r\n\r\n".
                sb.Append(line + "\r\n");
            }

            _pricingFormula = sb.ToString();

            // Colleagues registered for "updatepricingformula" receive the rebuilt text.
            _mediator.NotifyColleagues("updatepricingformula", _pricingFormula);
            // Setting true and then false raises two change notifications, so a bound view can
            // react to true and the flag is reset for the next save.
            CloseWindow = true;
            CloseWindow = false;
        }
    }

    /// <summary>
    /// One editable row. The three text fields come from a surfacedVariables triple, and Value
    /// comes from the engine's number for that global.
    /// </summary>
    public class SurfacedVariable
    {
        public string VariableName { get; set; }
        public string ReadableName { get; set; }
        public string VariableType { get; set; }
        public double Value { get; set; }
        public string ValueFormat { get; set; }
    }
}
