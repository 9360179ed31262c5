using System;
using System.Collections.Generic;
using System.Reflection;
using Xunit;

namespace ZalroDex.Tests.OperationCatalog
{
    /// <summary>
    /// The dashboard service the linked editors talk to: GETs answer with <see cref="Gets"/> by
    /// controller name, POSTs are kept unless <see cref="Refuses"/>, and setting admin mode is accepted.
    /// </summary>
    public class CatalogDashboard : DispatchProxy
    {
        public readonly Dictionary<string, object> Gets = new Dictionary<string, object>();
        public readonly List<Tuple<string, object>> Posts = new List<Tuple<string, object>>();
        public bool Refuses;

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            switch (targetMethod.Name)
            {
                case "CallDashboardGetMethod" when Gets.ContainsKey((string)args[0]):
                    ((Action<object>)args[2])(Gets[(string)args[0]]);
                    return null;
                case "CallDashboardPostMethodSync" when Refuses:
                    return false;
                case "CallDashboardPostMethodSync":
                    Posts.Add(Tuple.Create((string)args[0], args[1]));
                    return true;
                case "set_IsAdminMode":
                    return null;
                default:
                    throw new NotSupportedException(targetMethod.Name);
            }
        }
    }

    [CollectionDefinition("CatalogSession", DisableParallelization = true)]
    public class CatalogSessionCollection
    {
    }
}
