// Stand-in for the MVVM framework the project names (WPF.MVVMFramework), written from its callers:
// exports a view model to MEF under the name a view gives in XAML (ViewModelLocator.ViewModel="Name").
using System;
using System.ComponentModel.Composition;

namespace WPF.MVVMFramework.ViewModelLocator
{
    /// <summary>
    /// Exports the view model under its name; the locator creates a new instance for each view.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class ExportViewModelAttribute : ExportAttribute
    {
        public ExportViewModelAttribute(string name)
            : base(name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
