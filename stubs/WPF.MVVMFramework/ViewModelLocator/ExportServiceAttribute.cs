// Stand-in for the MVVM framework the project names (WPF.MVVMFramework), written from its callers:
// exports a service to MEF under its interface, e.g. [ExportService(ServiceType.Layout, typeof(IService))].
using System;
using System.ComponentModel.Composition;

namespace WPF.MVVMFramework.ViewModelLocator
{
    /// <summary>
    /// Exports the class under the contract type. The container holds one shared instance of it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class ExportServiceAttribute : ExportAttribute
    {
        public ExportServiceAttribute(ServiceType serviceType, Type contractType)
            : base(contractType)
        {
            ServiceType = serviceType;
        }

        public ServiceType ServiceType { get; }
    }
}
