// Stand-in for the MVVM framework the project names (WPF.MVVMFramework), written from its callers:
// lets a view model switch its view's visual states (implemented in WPF.MVVMFramework.Wpf).
namespace WPF.MVVMFramework.Services.Contracts
{
    /// <summary>
    /// Moves the view of the importing view model to a visual state its XAML declares.
    /// </summary>
    public interface IVisualStateManager
    {
        void GoToState(string stateName);
    }
}
