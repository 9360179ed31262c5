/*
 * Shows the image assigned to the current page of this menu. Once the element's parameters arrive,
 * a 5-second poll asks for page 1 until it finds a match, and "gotopage" messages ask for any page
 * directly. A match is an image whose MenusToDisplayOn and MenuPageToDisplayOn hold this menu's Id
 * and the page number at the same index. Finding one publishes an AdImageControl and ends the
 * poll, and finding none hides the element.
 */
using System;
using System.ComponentModel.Composition;
using System.Reactive.Linq;
using System.Threading;
using ZalroDex.Controls;
using ZalroDex.LocalState;
using ZalroDex.Utility;
using log4net;
using log4net.Config;
using System.IO;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.MenuElementViewModels
{
    [ExportViewModel("MenuPageImageMEViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MenuPageImageMEViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(MenuPageImageMEViewModel));
        private readonly CurrentLocalState _currentLocalState;
        /// <summary>
        /// The page-1 poll. Its being non-null is also what marks SetParameters as already done.
        /// </summary>
        private IDisposable _adChangeSubscription;
        private readonly IMediator _mediator;
        private AdImageControl _menuPageContent;
        private bool _showMenuPageImage;

        [ImportingConstructor]
        public MenuPageImageMEViewModel(IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.exe.log4net"));
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
        }

        public AdImageControl MenuPageContent
        {
            get => _menuPageContent;
            set
            {
                _menuPageContent = value;
                OnPropertyChanged(() => MenuPageContent);
            }
        }

        public bool ShowMenuPageImage
        {
            get => _showMenuPageImage;
            set
            {
                _showMenuPageImage = value;
                OnPropertyChanged(() => ShowMenuPageImage);
            }
        }

        [MediatorMessageSink("setparametersMenuPageImage", ParameterType = typeof(string))]
        public void SetParameters(string parameters)
        {
            // Every element's parameters go to every view model of the type; each one keeps the
            // first, which its own element sends right after creating it.
            if (_adChangeSubscription != null) return;
            var parms = parameters?.Split(',');

            IObservable<long> adChangeTicker = Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(5));
            // This polls every 5 seconds, starting at once, and always asks for page 1. Polling
            // stops at the first match, so images loaded after startup still show. The parameters
            // (null on a page-image element) are split but not used.
            _adChangeSubscription = adChangeTicker.ObserveOn(SynchronizationContext.Current).SubscribeWeakly(this, (viewModel, i) => viewModel.UpdateMenuPageImage(1));
        }

        [MediatorMessageSink("gotopage", ParameterType = typeof(int))]
        public void UpdateMenuPageImage(int pageNumber)
        {
            try
            {
                // Before images are loaded the call returns without changing anything, and the
                // poll keeps trying.
                if (_currentLocalState == null || _currentLocalState.CurrentMenuPageImages == null) return;
                if (_currentLocalState.CurrentMenuPageImages.Count == 0)
                {
                    ShowMenuPageImage = false;
                    MenuPageContent = null;
                }
                else
                {
                    ShowMenuPageImage = true;
                    Common.Models.MenuPageImage MenuPageImage = null;
                    // The break leaves only the inner loop, so the outer loop goes on and the last
                    // matching image wins. If images A and B are both set for this menu's page 2,
                    // B is shown.
                    foreach (Common.Models.MenuPageImage menuPageImage in _currentLocalState.CurrentMenuPageImages)
                    {
                        // Both lists are read at the same index, bounded by MenuPageToDisplayOn's
                        // count, so MenusToDisplayOn must be at least as long.
                        for (int i = 0; i < menuPageImage.MenuPageToDisplayOn.Count; i++)
                        {
                            if (menuPageImage.MenusToDisplayOn[i] == _currentLocalState.MenuSettings.Id && menuPageImage.MenuPageToDisplayOn[i] == pageNumber)
                            {
                                MenuPageImage = menuPageImage;
                                break;
                            }
                        }
                    }

                    if (MenuPageImage != null)
                    {
                        var pageContent = new AdImageControl { ImageUrl = MenuPageImage.ImageUrl };
                        MenuPageContent = pageContent;
                        // Stopping the page-1 poll keeps it from overwriting a later gotopage
                        // result. This relies on SetParameters having created the poll first. If
                        // it has not, Dispose throws here and the catch logs it after the content
                        // is already set.
                        _adChangeSubscription.Dispose();
                    }
                    else
                    {
                        // A page with no image for this menu hides the element and clears the last
                        // image.
                        ShowMenuPageImage = false;
                        MenuPageContent = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error Updating Menu Page Image", ex);
            }
        }
    }
}
