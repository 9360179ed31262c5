/*
 * Cycles the menu's ad images through one ad slot, alternating a shown phase with a hidden gap.
 * The element's parameters arrive once through the mediator, set the on-time and the gap, and
 * start the first timer. Each UpdateAdImage call then flips ShowAd, moves the image index on a
 * show, and replaces its own timer with one sized for the phase it just entered. Images and the
 * TreatAdsAsPages switch come from the shared CurrentLocalState. In page mode the cycle runs only
 * from a "showad" message to the end of one showing, and then it sends "showpage" to the mediator.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Reactive.Linq;
using System.Threading;
using System.Windows.Media;
using ZalroDex.Common.Models;
using ZalroDex.Controls;
using ZalroDex.LocalState;
using ZalroDex.Utility;
using log4net;
using log4net.Config;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.MenuElementViewModels
{
    [ExportViewModel("AdSpaceMEViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AdSpaceMEViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(AdSpaceMEViewModel));

        /// <summary>
        /// Folder where a cached file named after the image URL's last segment is looked for, and
        /// deleted once the ad is newer than it.
        /// </summary>
        private const string CacheFolder = @"C:\temp";
        private readonly CurrentLocalState _currentLocalState;
        private IDisposable _adChangeSubscription;
        private readonly IMediator _mediator;
        private AdImageControl _adContent;
        private bool _showAd;
        /// <summary>
        /// Index into CurrentAdImages. It moves only on show phases, so with several images the
        /// first one shown is index 1 (0 advanced by one), and with one image it is index 0.
        /// </summary>
        private int _imageIndex = 0;
        /// <summary>
        /// Seconds an ad stays on and seconds the slot stays empty between ads. Both are 10 until
        /// parameters replace them, and an image's DisplayDuration overrides the on-time for that
        /// one showing.
        /// </summary>
        private double _defaultTimeOn = 10;
        private double _timeOff = 10;
        private Brush _backgroundColor;
        private bool _parametersSet;

        [ImportingConstructor]
        public AdSpaceMEViewModel(IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.exe.log4net"));
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
        }

        public AdImageControl AdContent
        {
            get => _adContent;
            set
            {
                _adContent = value;
                OnPropertyChanged(() => AdContent);
            }
        }

        public bool ShowAd
        {
            get => _showAd;
            set
            {
                _showAd = value;
                OnPropertyChanged(() => ShowAd);
            }
        }

        public Brush BackgroundColor
        {
            get => _backgroundColor;
            set
            {
                _backgroundColor = value;
                OnPropertyChanged(() => BackgroundColor);
            }
        }

        [MediatorMessageSink("setparametersAdvertisements", ParameterType = typeof(string))]
        public void SetParameters(string parameters)
        {
            // Every ad element's parameters go to every ad view model; each one keeps the first,
            // which its own element sends right after creating it.
            if (_parametersSet) return;
            _parametersSet = true;
            // A null string becomes one empty part, which fails the two-part check and keeps the
            // defaults. "5,20" gives 5 s on and 20 s off, and double.Parse throws on text that is
            // not a number.
            var parms = parameters?.Split(',') ?? new []{string.Empty};
            if (parms.Length == 2)
            {
                _defaultTimeOn = double.Parse(parms[0]);
                _timeOff = double.Parse(parms[1]);
            }

            // The first tick fires at once, and the UpdateAdImage call it makes disposes this
            // subscription and sets its own. This period therefore matters only while
            // CurrentAdImages is still null. With no gap, or in page mode, one direct call starts
            // the cycle instead.
            if (_timeOff > 0 && !_currentLocalState.MenuSettings.TreatAdsAsPages)
            {
                IObservable<long> adChangeTicker = Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(_timeOff));
                // ObserveOn captures the synchronization context current at subscribe time, so
                // ticks run UpdateAdImage on the thread that called SetParameters.
                _adChangeSubscription = adChangeTicker.ObserveOn(SynchronizationContext.Current).SubscribeWeakly(this, (viewModel, i) => viewModel.UpdateAdImage());
            }
            else
            {
                UpdateAdImage();
            }
        }

        [MediatorMessageSink("showad")]
        private void ShowAdAsPage()
        {
            // ShowAd was left false at the end of the last page-mode showing, so this call flips
            // it and shows the next image.
            UpdateAdImage(true);
        }

        private void UpdateAdImage(bool adIsPage = false)
        {
            try
            {
                // This is a local copy, so one image's DisplayDuration changes only the timer
                // chosen in this call.
                var defaultTimeOn = _defaultTimeOn;
                // Returning here also skips the timer replacement below, so the existing ticker
                // keeps polling until the images are loaded.
                if (_currentLocalState == null || _currentLocalState.CurrentAdImages == null) return;
                if (_currentLocalState.CurrentAdImages.Count == 0)
                {
                    ShowAd = false;
                    AdContent = null;
                }
                else
                {
                    // ShowAd flips on each call, or stays true when the gap is 0. With 3 images at
                    // index 1, a show call moves to index 2, the next hide call keeps 2, and the
                    // show after that wraps to 0.
                    ShowAd = !ShowAd || _timeOff == 0;
                    _imageIndex = (_imageIndex + (ShowAd ? 1 : 0)) % _currentLocalState.CurrentAdImages.Count;
                    var AdImage = _currentLocalState.CurrentAdImages[_imageIndex].AdImage;
                    // An image without a URL leaves AdContent and the background as they were,
                    // though ShowAd and the index have already changed above.
                    if (!string.IsNullOrEmpty(AdImage?.ImageUrl))
                    {
                        var uri = new Uri(AdImage.ImageUrl);
                        var newFileName = String.Format(Path.Combine(CacheFolder, uri.Segments[uri.Segments.Length - 1]));
                        if (File.Exists(newFileName) && AdImage.DateUpdated > new FileInfo(newFileName).CreationTimeUtc)
                        {
                            try
                            {
                                File.Delete(newFileName);
                            }
                            catch (Exception e)
                            {
                            }
                        }

                        if (AdImage.DisplayDuration != null) defaultTimeOn = AdImage.DisplayDuration.Value.TotalSeconds;

                        BackgroundColor = new SolidColorBrush(ColorCreator.GenerateColor(AdImage.AdImageBackgroundColor));
                        var newAd = new AdImageControl {ImageUrl = AdImage.ImageUrl};
                        // On a hide phase the control is still built but only null is published,
                        // while the background color follows this image either way.
                        AdContent = ShowAd ? newAd : null;
                    }
                }

                // Each call replaces the previous timer, so one ticker drives the cycle: the
                // on-time follows a show and the gap follows a hide. In page mode no timer follows
                // a hide, and the next step comes from "showad".
                if (_adChangeSubscription != null) _adChangeSubscription.Dispose();
                if (!_currentLocalState.MenuSettings.TreatAdsAsPages || ShowAd)
                {
                    IObservable<long> adChangeTicker = Observable.Interval(TimeSpan.FromSeconds(ShowAd ? defaultTimeOn : _timeOff));
                    _adChangeSubscription = adChangeTicker.ObserveOn(SynchronizationContext.Current).SubscribeWeakly(this, (viewModel, i) => viewModel.UpdateAdImage());
                }

                if (_currentLocalState.MenuSettings.TreatAdsAsPages && !ShowAd) _mediator.NotifyColleagues("showpage");
            }
            catch (Exception ex)
            {
                Log.Error("Error during update ad image", ex);
            }
        }
    }
}
