using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using WPF.MVVMFramework.Services.CommonServices;
using Xunit;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.WineModels;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.ViewModels.WineViewModels;
using ZalroDex.Services.ServiceInterfaces;

namespace ZalroDex.Tests.OperationCatalog
{
    /// <summary>
    /// The save rules of the wine editor, the beverage editor that holds both the duplicate-name
    /// check (one source, copied into each beverage and producer editor) and the varietal total.
    /// </summary>
    [Collection("CatalogSession")]
    public class WineEditorTests
    {
        private readonly CatalogDashboard _dashboard;
        private readonly Mediator _mediator = new Mediator();
        private readonly WineViewModel _editor;

        public WineEditorTests()
        {
            var state = CurrentLocalState.GetCurrentLocalState();
            state.CurrentUser = new User { Id = "u1", DisplayName = "Sam" };
            MessageBox.Shown.Clear();

            var service = DispatchProxy.Create<IDashboardService, CatalogDashboard>();
            _dashboard = (CatalogDashboard)(object)service;
            _dashboard.Gets["GrapeVarietal"] = new List<GrapeVarietal>();
            _dashboard.Gets["Winery"] = new List<Winery>();
            _editor = new WineViewModel(service, _mediator);

            // The winery's list holds one wine, and a new wine is opened under the winery.
            _mediator.NotifyColleagues("selectbeveragelist", new List<Beverage> { new Wine { Id = "w1", WineName = "Old Vine" } });
            _mediator.NotifyColleagues("selectbeverageproducerWine", new Winery { Id = "e1", WineryName = "Estate" });
        }

        private void AddVarietal(string name, double percentage)
        {
            _editor.WineVarietal.Add(new VarietalMakeup { Varietal = name, Percentage = percentage });
        }

        [Fact]
        public void SaveRefusesANewWineWhoseNameIsTakenWhateverItsCase()
        {
            AddVarietal("Syrah", 100);
            _editor.Wine.WineName = " old VINE ";
            _editor.SaveCommand.Execute(null);

            Assert.Equal(new[] { "A Wine with that name already exists" }, MessageBox.Shown);
            Assert.Empty(_dashboard.Posts);

            _editor.Wine.WineName = "Young Vine";
            // A save the service refuses is shown, and the editor stays open.
            var closed = false;
            _editor.PropertyChanged += (s, e) => closed |= e.PropertyName == "CloseWindow" && _editor.CloseWindow;
            _dashboard.Refuses = true;
            _editor.SaveCommand.Execute(null);
            Assert.Equal("Error Saving Wine", MessageBox.Shown[1]);
            Assert.False(closed);

            _dashboard.Refuses = false;
            _editor.SaveCommand.Execute(null);

            Assert.True(closed);
            Assert.Equal(2, MessageBox.Shown.Count);
            var saved = (Wine)Assert.Single(_dashboard.Posts).Item2;
            Assert.Equal("Young Vine", saved.WineName);
            // A new wine carries its producer and type, so it is found again under both, and the
            // Id it is saved under, in the backend's form.
            Assert.Equal(("e1", "Wine"), (saved.BeverageProducerId, saved.BeverageType));
            Assert.Matches("^[0-9a-f]{24}$", saved.Id);
        }

        [Fact]
        public void SaveRefusesVarietalsThatDoNotAddUpTo100()
        {
            _editor.Wine.WineName = "Blend";
            AddVarietal("Syrah", 60);
            _editor.SaveCommand.Execute(null);
            AddVarietal("Grenache", 50);
            _editor.SaveCommand.Execute(null);

            Assert.Equal(new[] { "A Wine's varietals must add up to 100%", "A Wine's varietals must add up to 100%" }, MessageBox.Shown);
            Assert.Empty(_dashboard.Posts);

            _editor.WineVarietal.RemoveAt(1);
            AddVarietal("Grenache", 40);
            _editor.SaveCommand.Execute(null);

            Assert.Equal(2, MessageBox.Shown.Count);
            Assert.Equal(new[] { 60.0, 40.0 }, ((Wine)Assert.Single(_dashboard.Posts).Item2).Varietal.ConvertAll(v => v.Percentage.Value));

            // A percentage changed within its row counts, and a row without a varietal does not.
            _editor.WineVarietal[1].Percentage = 50;
            _editor.SaveCommand.Execute(null);
            _editor.WineVarietal[1] = new VarietalMakeup { Percentage = 40 };
            _editor.SaveCommand.Execute(null);
            Assert.Equal(4, MessageBox.Shown.Count);
            Assert.Single(_dashboard.Posts);

            // An opened wine's total follows the rows added to it.
            _mediator.NotifyColleagues("selectbeverageWine", new Wine { Id = "w2", BeverageProducer = new Winery(), Collaborators = new List<BeverageProducer>(),
                Varietal = new List<VarietalMakeup> { new VarietalMakeup { Varietal = "Syrah", Percentage = 60 } } });
            AddVarietal("Grenache", 40);
            Assert.Equal(100, _editor.VarietalTotal);
        }
    }
}
