/*
 * Drives the beer style editor only through the mediator and a proxied dashboard. A style sent as
 * "selectbeveragestyle" loads into the editor, and SaveCommand checks its name against the
 * "BeerStyle" list the dashboard answers with. A refused save only records a message. An accepted
 * save posts once and sends "updatebeveragestyle", which the registered Listener keeps. The
 * session user and MessageBox.Shown are set first because both are process-wide and outlive
 * earlier tests.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using WPF.MVVMFramework.Services.CommonServices;
using Xunit;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.BeerModels;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.ViewModels.BeerViewModels;
using ZalroDex.Services.ServiceInterfaces;

namespace ZalroDex.Tests.OperationCatalog
{
    /// <summary>
    /// The beer style editor (the shared style editor under the beer style route).
    /// </summary>
    [Collection("CatalogSession")]
    public class BeerStyleEditorTests
    {
        [Fact]
        public void ABeerStyleIsSavedUnderItsOwnRouteAndAnnouncedToTheBeerEditor()
        {
            var state = CurrentLocalState.GetCurrentLocalState();
            state.CurrentUser = new User { Id = "u1", DisplayName = "Sam" };
            MessageBox.Shown.Clear();
            // DispatchProxy.Create returns an object that is both the IDashboardService the editor
            // calls and a CatalogDashboard, so the cast through object reaches Gets and Posts on
            // that same instance.
            var service = DispatchProxy.Create<IDashboardService, CatalogDashboard>();
            var dashboard = (CatalogDashboard)(object)service;
            dashboard.Gets["BeerStyle"] = new List<BeerStyle> { new BeerStyle { Id = "a", StyleName = "Ale" } };
            var mediator = new Mediator();
            var editor = new BeerStyleViewModel(service, mediator);
            var listener = new Listener();
            mediator.Register(listener);

            // The padded " Ale " still matches the seeded "Ale", so the name is compared after
            // trimming and the save stops at the duplicate message.
            mediator.NotifyColleagues("selectbeveragestyle", new BeerStyle { StyleName = " Ale ", ParentIds = new List<string> { "a" } });
            editor.SaveCommand.Execute(null);
            Assert.Equal(new[] { "This style already exists." }, MessageBox.Shown);

            var style = new BeerStyle { StyleName = " Pale Ale ", ParentIds = new List<string> { "a" } };
            mediator.NotifyColleagues("selectbeveragestyle", style);
            editor.SaveCommand.Execute(null);

            var posted = Assert.Single(dashboard.Posts);
            Assert.Equal("BeerStyle", posted.Item1);
            // The save trims the selected object in place, and that same instance is what gets
            // announced.
            Assert.Equal("Pale Ale", style.StyleName);
            Assert.Same(style, listener.Updated);
        }

        /// <summary>
        /// Receives "updatebeveragestyle" once registered, because its method carries the matching
        /// sink attribute and parameter type.
        /// </summary>
        public class Listener
        {
            public BeerStyle Updated;

            [MediatorMessageSink("updatebeveragestyle", ParameterType = typeof(BeerStyle))]
            public void StyleUpdated(BeerStyle style)
            {
                Updated = style;
            }
        }
    }
}
