/*
 * Runs the shared style-editor rules through the CBD beverage style editor, with a new editor for
 * each test. The constructor sets the process-wide user and a venue culture override of "fr-FR",
 * and clears the static MessageBox record. It also seeds the "CBDBeverageStyle" answer with a
 * three-level chain. Open sends a style as "selectbeveragestyle" and then appends parent rows to
 * ParentStyleList, so parents come from those rows and not from the style's own ParentIds.
 * SaveCommand either records one refusal message or posts and announces the style.
 * EditCultureSpecificNameCommand runs its dialog through the static CultureSpecificNameWindow.User
 * hook.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using WPF.MVVMFramework.Services.CommonServices;
using Xunit;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.CBDBeverageModels;
using ZalroDex.Operation.Controls;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Models;
using ZalroDex.Operation.ViewModels.CBDBeverageViewModels;
using ZalroDex.Services.ServiceInterfaces;

namespace ZalroDex.Tests.OperationCatalog
{
    /// <summary>
    /// The style editor's rules (one source, copied into each beverage type's style editor),
    /// through the CBD beverage style editor: parents, duplicate names, redundant parents and the
    /// culture-specific names. The session state is process-wide, hence the collection.
    /// </summary>
    [Collection("CatalogSession")]
    public class StyleEditorTests
    {
        /// <summary>
        /// Static and shared by every test. Their ParentIds chain them as a ← b ← c, the ancestry
        /// the redundant-parent and loop cases below depend on.
        /// </summary>
        private static readonly CBDBeverageStyle Root = new CBDBeverageStyle { Id = "a", StyleName = "Root" };
        private static readonly CBDBeverageStyle Child = new CBDBeverageStyle { Id = "b", StyleName = "Child", ParentIds = new List<string> { "a" } };
        private static readonly CBDBeverageStyle Grandchild = new CBDBeverageStyle { Id = "c", StyleName = "Grandchild", ParentIds = new List<string> { "b" } };

        private readonly CatalogDashboard _dashboard;
        private readonly Mediator _mediator = new Mediator();
        private readonly CBDBeverageStyleViewModel _editor;

        public StyleEditorTests()
        {
            var state = CurrentLocalState.GetCurrentLocalState();
            state.CurrentUser = new User { Id = "u1", DisplayName = "Sam" };
            // This override is why the culture-name dialog below has an "fr-FR" row for a style
            // that only had "de-DE".
            state.StoreLocation = new StoreLocation { DefaultCultureOverride = "fr-FR" };
            MessageBox.Shown.Clear();

            var service = DispatchProxy.Create<IDashboardService, CatalogDashboard>();
            _dashboard = (CatalogDashboard)(object)service;
            _dashboard.Gets["CBDBeverageStyle"] = new List<CBDBeverageStyle> { Grandchild, Root, Child };
            _editor = new CBDBeverageStyleViewModel(service, _mediator);
        }

        /// <summary>
        /// An empty id adds a row with no style chosen. With parents "c" and "", the posted
        /// ParentIds is just ["c"], while "" alone counts as having no parent.
        /// </summary>
        private void Open(CBDBeverageStyle style, params string[] parentIds)
        {
            _mediator.NotifyColleagues("selectbeveragestyle", style);
            foreach (var parentId in parentIds)
            {
                _editor.ParentStyleList.Add(new CBDBeverageStyleViewModel.StyleListItem { StyleId = parentId });
            }
        }

        [Fact]
        public void SavingANewStylePostsItTrimmedWithItsParentsAndAnnouncesIt()
        {
            var listener = new Listener();
            _mediator.Register(listener);
            // The name "  Sparkling " is posted as "Sparkling", and the empty row is dropped from
            // the parents.
            Open(new CBDBeverageStyle { StyleName = "  Sparkling " }, "c", "");

            _editor.SaveCommand.Execute(null);

            Assert.Empty(MessageBox.Shown);
            var posted = Assert.Single(_dashboard.Posts);
            Assert.Equal("CBDBeverageStyle", posted.Item1);
            var style = (CBDBeverageStyle)posted.Item2;
            Assert.Equal("Sparkling", style.StyleName);
            Assert.Equal(new[] { "c" }, style.ParentIds);
            Assert.Equal("Sam", style.UpdatedBy);
            Assert.Same(style, listener.Updated);
            // After a successful save CanSave is false until something changes again.
            Assert.False(_editor.CanSave);
        }

        [Fact]
        public void SaveRefusesNoParentADuplicateNameAndARedundantParent()
        {
            Open(new CBDBeverageStyle { StyleName = "Sparkling" }, "");
            _editor.SaveCommand.Execute(null);

            // " Child " trims to the seeded Child's name under a different (empty) Id, so it is a
            // duplicate.
            Open(new CBDBeverageStyle { StyleName = " Child " }, "a");
            _editor.SaveCommand.Execute(null);

            // Root is an ancestor of Grandchild two levels up, so naming both is redundant.
            Open(new CBDBeverageStyle { StyleName = "Sparkling" }, "c", "a");
            _editor.SaveCommand.Execute(null);

            // Root under its own grandchild would make a loop.
            Open(new CBDBeverageStyle { Id = "a", StyleName = "Root" }, "c");
            // Parent "c" leads up through "b" to "a", and this style is "a" itself.
            _editor.SaveCommand.Execute(null);

            Assert.Equal(new[]
            {
                "A style must have at least one parent style.",
                "This style already exists.",
                "This style contains redundant parent styles",
                "A style cannot be its own parent or ancestor."
            }, MessageBox.Shown);
            // Each of the four refusals stops before posting.
            Assert.Empty(_dashboard.Posts);

            // A style keeps its own name when it is edited.
            Open(new CBDBeverageStyle { Id = "b", StyleName = "Child", ParentIds = new List<string>() }, "a");
            // Same Id "b" and same name as the seeded Child, so no duplicate. The parent comes
            // from the "a" row even though ParentIds is empty.
            _editor.SaveCommand.Execute(null);
            Assert.Single(_dashboard.Posts);
        }

        [Fact]
        public void CultureNamesOfferTheVenuesCultureAndKeepOnlyFilledRows()
        {
            var style = new CBDBeverageStyle { StyleName = "Sparkling" };
            style.CultureSpecificStyleNames["de-DE"] = "Prickelnd";
            Open(style, "a");
            CultureSpecificNameWindow shown = null;
            CultureSpecificNameWindow.User = dialog =>
            {
                shown = dialog;
                // The fr-FR row already exists in the dialog before the user edits it, which is
                // what Single relies on.
                dialog.CultureSpecificNames.Single(n => n.Culture == "fr-FR").Value = "Pétillant";
                dialog.CultureSpecificNames.Add(new CultureSpecificValue { Culture = "it-IT", Value = "" });
                dialog.CultureSpecificNames.Add(new CultureSpecificValue { Culture = "de-DE", Value = "Spritzig" });
                return true;
            };

            _editor.EditCultureSpecificNameCommand.Execute(null);

            Assert.Equal("Sparkling", shown.DefaultName);
            // The it-IT row with an empty value is dropped, and "de-DE" takes the value of the
            // later-added "Spritzig" row.
            Assert.Equal(new Dictionary<string, string> { { "de-DE", "Spritzig" }, { "fr-FR", "Pétillant" } }, style.CultureSpecificStyleNames);

            // Cancel leaves the names as they were.
            CultureSpecificNameWindow.User = dialog =>
            {
                dialog.CultureSpecificNames.Clear();
                return false;
            };
            // A false dialog result leaves the dictionary untouched even though the dialog's rows
            // were cleared.
            _editor.EditCultureSpecificNameCommand.Execute(null);
            Assert.Equal(2, style.CultureSpecificStyleNames.Count);
        }

        /// <summary>
        /// Registered only in the save test. Its sink takes CBDBeverageStyle, matching the type the
        /// editor announces.
        /// </summary>
        public class Listener
        {
            public CBDBeverageStyle Updated;

            [MediatorMessageSink("updatebeveragestyle", ParameterType = typeof(CBDBeverageStyle))]
            public void StyleUpdated(CBDBeverageStyle style)
            {
                Updated = style;
            }
        }
    }
}
