// Stand-in for the MVVM framework the project names (WPF.MVVMFramework), written from its callers:
// the message hub between view models (implemented by Services.CommonServices.Mediator).
namespace WPF.MVVMFramework.Services.Contracts
{
    /// <summary>
    /// Passes named messages to the [MediatorMessageSink] methods of registered objects.
    /// </summary>
    public interface IMediator
    {
        /// <summary>
        /// Registers the object's [MediatorMessageSink] methods (public and non-public). The object is
        /// held weakly.
        /// </summary>
        void Register(object target);

        /// <summary>
        /// Calls every living sink of the message that takes no argument.
        /// </summary>
        void NotifyColleagues(string message);

        /// <summary>
        /// Calls every living sink of the message whose parameter type accepts the argument.
        /// </summary>
        void NotifyColleagues<T>(string message, T parameter);
    }
}
