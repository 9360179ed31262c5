/*
 * Edits one sake through the style-choosing beverage editor base and adds category editing. New
 * and existing sakes arrive by mediator message and go to the base's Open and Edit. Each category
 * dialog is built, sent its category by message and shown modally. The saved category comes back
 * on updatebeveragecategory, which sets it on the sake and closes the dialog.
 */
using System;
using System.ComponentModel.Composition;
using log4net;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using ZalroDex.Services.ServiceInterfaces;
using ZalroDex.Common.Models.SakeModels;
using ZalroDex.Operation.Views.SakeViews;

namespace ZalroDex.Operation.ViewModels.SakeViewModels
{
    /// <summary>
    /// View model for the sake editor. A new sake starts from the producer sent as
    /// "selectbeverageproducerSake", an existing one arrives as "selectbeverageSake"; the
    /// producer's other beverages ("selectbeveragelist") keep new names unique.
    /// </summary>
    [ExportViewModel("SakeViewModel")]
    public class SakeViewModel : StyleChoiceBeverageEditorViewModel<Sake, SakeStyle, SakeStyleWindow>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SakeViewModel));

        /// <summary>
        /// The open category dialog, kept so that CategoryUpdated can close it.
        /// </summary>
        private SakeCategoryWindow _categoryWindow;

        [ImportingConstructor]
        public SakeViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator, "Sake", "Sake")
        {
            NewCategoryCommand = new DelegateCommand(NewCategory);
            EditCategoryCommand = new DelegateCommand(EditCategory);
            // Styles are first requested with no style given; StyleUpdated requests them again
            // with the style just saved.
            GetStyles(null);
        }

        public Sake Sake
        {
            get { return Edited; }
            set { Edited = value; }
        }

        protected override string Name
        {
            get { return Sake.SakeName; }
            set { Sake.SakeName = value; }
        }

        protected override SakeStyle BeverageStyle
        {
            get { return Sake.SakeStyle; }
            set { Sake.SakeStyle = value; }
        }

        [MediatorMessageSink("selectbeverageproducerSake", ParameterType = typeof(Kura))]
        public void GotoProducer(Kura producer)
        {
            // A fresh sake is linked to the producer twice, as its kura and as its generic
            // producer with that producer's Id, and passed to Open; an existing sake goes to Edit
            // instead.
            Open(new Sake
            {
                Kura = producer,
                BeverageProducer = producer,
                BeverageProducerId = producer.Id,
                BeverageType = "Sake"
            });
        }

        [MediatorMessageSink("selectbeverageSake", ParameterType = typeof(Sake))]
        public void GotoSake(Sake beverage)
        {
            Edit(beverage);
        }

        [MediatorMessageSink("updatebeveragestyle", ParameterType = typeof(SakeStyle))]
        public void StyleUpdated(SakeStyle style)
        {
            GetStyles(style);
        }

        public DelegateCommand NewCategoryCommand { get; set; }
        public DelegateCommand EditCategoryCommand { get; set; }

        private void NewCategory()
        {
            // A blank category stamped with the signed-in user and the local time.
            var category = new SakeCategory
            {
                CategoryName = string.Empty,
                AddedBy = _currentLocalState.CurrentUser.DisplayName,
                AddedById = _currentLocalState.CurrentUser.Id,
                DateAdded = DateTime.Now
            };

            // The window is built before the message is sent, so its view model is there to
            // receive the category.
            _categoryWindow = new SakeCategoryWindow();
            _mediator.NotifyColleagues("selectbeveragecategory", category);
            _categoryWindow.ShowDialog();
        }

        private void EditCategory()
        {
            // Without a category there is nothing to edit, so no dialog opens.
            if (Sake.SakeCategory == null) return;

            _categoryWindow = new SakeCategoryWindow();
            _mediator.NotifyColleagues("selectbeveragecategory", Sake.SakeCategory);
            _categoryWindow.ShowDialog();
        }

        /// <summary>
        /// The saved category becomes the sake's category; no list of categories can be loaded.
        /// </summary>
        [MediatorMessageSink("updatebeveragecategory", ParameterType = typeof(SakeCategory))]
        public void CategoryUpdated(SakeCategory category)
        {
            Sake.SakeCategory = category;
            // The Sake object itself is unchanged, so change is raised on Sake for bindings to
            // read the new category.
            OnPropertyChanged(() => Sake);

            // Closing ends the ShowDialog call in NewCategory or EditCategory; the check skips a
            // dialog that is already closed.
            if (_categoryWindow != null && _categoryWindow.IsVisible)
            {
                _categoryWindow.Close();
            }
        }
    }
}
