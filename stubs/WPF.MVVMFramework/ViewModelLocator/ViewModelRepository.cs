// Stand-in for the MVVM framework the project names (WPF.MVVMFramework), written from its callers:
// the MEF container of a program, which builds the view models named by views and the services they import.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Linq;
using System.Reflection;
using WPF.MVVMFramework.Services.CommonServices;

namespace WPF.MVVMFramework.ViewModelLocator
{
    /// <summary>
    /// One MEF container per process, built on first use from the entry assembly, the program's
    /// ZalroDex*.dll and WPF.MVVMFramework*.dll files and this assembly.
    /// </summary>
    public static class ViewModelRepository
    {
        private static readonly object Lock = new object();
        private static CompositionContainer _container;

        /// <summary>
        /// The container; set it before first use to compose from other parts.
        /// </summary>
        public static CompositionContainer Container
        {
            get
            {
                lock (Lock)
                {
                    return _container ?? (_container = new CompositionContainer(CreateDefaultCatalog(), true));
                }
            }
            set
            {
                lock (Lock)
                {
                    _container = value;
                }
            }
        }

        /// <summary>
        /// The parts of the entry assembly, of the program's own and framework assemblies in the
        /// application's base directory, and of this assembly.
        /// </summary>
        public static ComposablePartCatalog CreateDefaultCatalog()
        {
            var assemblies = new List<Assembly>();
            var entry = Assembly.GetEntryAssembly();
            if (entry != null)
            {
                assemblies.Add(entry);
            }
            var directory = AppDomain.CurrentDomain.BaseDirectory;
            foreach (var file in Directory.GetFiles(directory, "ZalroDex*.dll").Concat(Directory.GetFiles(directory, "WPF.MVVMFramework*.dll")))
            {
                try
                {
                    assemblies.Add(Assembly.Load(AssemblyName.GetAssemblyName(file)));
                }
                catch (Exception ex) when (ex is BadImageFormatException || ex is FileLoadException || ex is FileNotFoundException)
                {
                    // Not an assembly this runtime loads: it holds no parts for this program.
                }
            }
            assemblies.Add(typeof(Mediator).Assembly);
            var catalog = new AggregateCatalog();
            foreach (var assembly in assemblies.Distinct())
            {
                catalog.Catalogs.Add(new TypeCatalog(LoadableTypes(assembly)));
            }
            return catalog;
        }

        /// <summary>
        /// Creates a new instance of the view model exported under the name, its imports satisfied
        /// from the container's shared services.
        /// </summary>
        public static object GetViewModel(string name)
        {
            var import = new ContractBasedImportDefinition(name, null, null, ImportCardinality.ExactlyOne,
                false, false, System.ComponentModel.Composition.CreationPolicy.NonShared);
            return Container.GetExports(import).Single().Value;
        }

        /// <summary>
        /// The service exported under the contract type (e.g. the program's IMediator).
        /// </summary>
        public static T GetService<T>()
        {
            return Container.GetExportedValue<T>();
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }
    }
}
