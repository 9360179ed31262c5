// Stand-in for the MVVM framework the project names (WPF.MVVMFramework), written from its callers:
// the one mediator of a program, exported to MEF as IMediator.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using WPF.MVVMFramework.Services.Contracts;

namespace WPF.MVVMFramework.Services.CommonServices
{
    /// <summary>
    /// Holds registered objects weakly and calls their [MediatorMessageSink] methods synchronously on
    /// the caller's thread.
    /// </summary>
    [Export(typeof(IMediator))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class Mediator : IMediator
    {
        private sealed class Sink
        {
            public WeakReference Target;
            public MethodInfo Method;
            public string Message;
            public Type ParameterType;
        }

        private readonly List<Sink> _sinks = new List<Sink>();
        private readonly object _lock = new object();

        public void Register(object target)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }
            var reference = new WeakReference(target);
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var found = new List<Sink>();
            var seen = new HashSet<MethodInfo>();
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                foreach (var method in type.GetMethods(flags | BindingFlags.DeclaredOnly))
                {
                    var parameters = method.GetParameters();
                    if (parameters.Length > 1 || !seen.Add(method.GetBaseDefinition()))
                    {
                        continue;
                    }
                    foreach (var attribute in method.GetCustomAttributes<MediatorMessageSinkAttribute>())
                    {
                        found.Add(new Sink
                        {
                            Target = reference,
                            Method = method,
                            Message = attribute.Message,
                            ParameterType = parameters.Length == 0 ? null : attribute.ParameterType ?? parameters[0].ParameterType
                        });
                    }
                }
            }
            lock (_lock)
            {
                _sinks.RemoveAll(s => ReferenceEquals(s.Target.Target, target) || !s.Target.IsAlive);
                _sinks.AddRange(found);
            }
        }

        /// <summary>
        /// Stops delivering to target: the view locator calls it when the window of a view model closes,
        /// so that a closed window's view model no longer answers (and posts) until it is collected.
        /// </summary>
        public void Unregister(object target)
        {
            lock (_lock)
            {
                _sinks.RemoveAll(s => ReferenceEquals(s.Target.Target, target) || !s.Target.IsAlive);
            }
        }

        public void NotifyColleagues(string message)
        {
            Notify(message, null, null);
        }

        public void NotifyColleagues<T>(string message, T parameter)
        {
            Notify(message, typeof(T), parameter);
        }

        private void Notify(string message, Type argumentType, object argument)
        {
            List<Sink> sinks;
            lock (_lock)
            {
                _sinks.RemoveAll(s => !s.Target.IsAlive);
                sinks = _sinks.Where(s => s.Message == message && Accepts(s, argumentType, argument)).ToList();
            }
            foreach (var sink in sinks)
            {
                var target = sink.Target.Target;
                if (target == null)
                {
                    continue;
                }
                try
                {
                    sink.Method.Invoke(target, sink.ParameterType == null ? null : new[] { argument });
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
        }

        /// <summary>
        /// A sink without a parameter takes only argument-less messages; one with a parameter takes an
        /// argument of its type, or a null sent as a type it can hold.
        /// </summary>
        private static bool Accepts(Sink sink, Type argumentType, object argument)
        {
            if (sink.ParameterType == null || argumentType == null)
            {
                return sink.ParameterType == null && argumentType == null;
            }
            var methodType = sink.Method.GetParameters()[0].ParameterType;
            if (argument != null)
            {
                return sink.ParameterType.IsInstanceOfType(argument) && methodType.IsInstanceOfType(argument);
            }
            var nullable = !methodType.IsValueType || Nullable.GetUnderlyingType(methodType) != null;
            return nullable && (argumentType == typeof(object) || sink.ParameterType.IsAssignableFrom(argumentType));
        }
    }
}
