// Stand-in for the MVVM framework the project names (WPF.MVVMFramework), written from its callers:
// marks a method as the receiver of a mediator message.
using System;

namespace WPF.MVVMFramework.Services.CommonServices
{
    /// <summary>
    /// Marks a method that the mediator calls for the message. With ParameterType the method takes one
    /// argument of that type; without it the method takes none.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class MediatorMessageSinkAttribute : Attribute
    {
        public MediatorMessageSinkAttribute(string message)
        {
            Message = message;
        }

        public string Message { get; }

        public Type ParameterType { get; set; }
    }
}
