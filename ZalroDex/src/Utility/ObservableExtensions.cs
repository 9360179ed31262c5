using System;

namespace ZalroDex.Utility
{
    /// <summary>
    /// Subscriptions that hold their target only weakly.
    /// </summary>
    public static class ObservableExtensions
    {
        /// <summary>
        /// Calls onNext with the target for each value while the target is in use. The timer holds
        /// the target only weakly, so a view model whose view is gone can be collected, and the
        /// subscription then ends at its next value.
        /// </summary>
        public static IDisposable SubscribeWeakly<TTarget, T>(this IObservable<T> source, TTarget target, Action<TTarget, T> onNext)
            where TTarget : class
        {
            var weakTarget = new WeakReference<TTarget>(target);
            IDisposable subscription = null;
            subscription = source.Subscribe(value =>
            {
                if (weakTarget.TryGetTarget(out var liveTarget))
                    onNext(liveTarget, value);
                else
                    subscription?.Dispose();
            });
            return subscription;
        }
    }
}
