// Stand-in for the MVVM framework the project names (WPF.MVVMFramework), written from its callers:
// the kinds of service named in [ExportService(...)].
namespace WPF.MVVMFramework.ViewModelLocator
{
    /// <summary>
    /// The kind of an exported service. Every exported service is one shared instance per program.
    /// </summary>
    public enum ServiceType
    {
        ApplicationService,
        Layout,
        MultiInstance
    }
}
