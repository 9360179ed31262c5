/*
 * Polls a fixed RSS feed on a timer and writes each item's date and title to the console, while
 * also holding bindable ad properties that raise change notifications. Registering with the
 * mediator lets SetParameters receive the "setparametersAdvertisements" message. That method reads
 * on and off seconds and either starts a repeating timer or runs a single update. UpdateAdImage
 * does the fetch and logs any failure instead of throwing.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Reactive.Linq;
using System.Threading;
using System.Windows.Media;
using ZalroDex.Controls;
using ZalroDex.LocalState;
using ZalroDex.Utility;
using SimpleFeedReader;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using log4net;
using log4net.Config;

namespace ZalroDex.MenuElementViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("BlogTickerMEViewModel")]
    public class BlogTickerMeViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(BlogTickerMeViewModel));

        private const string CacheFolder = @"C:\temp";
        private readonly CurrentLocalState _currentLocalState;
        private IDisposable _adChangeSubscription;
        private readonly IMediator _mediator;
        private AdImageControl _adContent;
        private bool _showAd;
        private Brush _backgroundColor;
        private int _imageIndex = 0;
        private double _defaultTimeOn = 10;
        private double _timeOff = 10;

        [ImportingConstructor]
        public BlogTickerMeViewModel(IMediator mediator)
        {
            // Loads log4net settings from a file path resolved against the process's current
            // working directory, and does so on every construction.
            XmlConfigurator.Configure(new FileInfo(@"ZalroDex.exe.log4net"));
            _mediator = mediator;
            // Registration is what lets the mediator route the "setparametersAdvertisements"
            // message to SetParameters.
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
        }

        public AdImageControl AdContent
        {
            get { return _adContent; }
            set
            {
                _adContent = value;
                OnPropertyChanged(() => AdContent);
            }
        }

        public bool ShowAd
        {
            get { return _showAd; }
            set
            {
                _showAd = value;
                OnPropertyChanged(() => ShowAd);
            }
        }

        public Brush BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                _backgroundColor = value;
                OnPropertyChanged(() => BackgroundColor);
            }
        }

        [MediatorMessageSink("setparametersAdvertisements", ParameterType = typeof(string))]
        public void SetParameters(string parameters)
        {
            // Expects "on,off" in seconds: "5,30" sets _defaultTimeOn to 5 and _timeOff to 30. Any
            // other number of parts keeps the previous values, which start at 10 and 10.
            // double.Parse uses the current culture and throws on bad text, and nothing here
            // catches that.
            var parameterParts = parameters.Split(',');
            if (parameterParts.Length == 2)
            {
                _defaultTimeOn = double.Parse(parameterParts[0]);
                _timeOff = double.Parse(parameterParts[1]);
            }

            // A positive _timeOff calls UpdateAdImage at once and then every _timeOff seconds, at
            // 0, 30, 60 … seconds for "5,30". Zero or a negative value runs one update only.
            if (_timeOff > 0)
            {
                var period = Observable.Timer( // convert subscription to observable sequence
                    TimeSpan.FromSeconds(0), // don't delay
                    TimeSpan.FromSeconds(_timeOff));
                // Callbacks are marshalled to the synchronization context that is current when
                // this message is handled.
                _adChangeSubscription = period
                    .ObserveOn(SynchronizationContext.Current)
                    .SubscribeWeakly(this, (viewModel, i) => viewModel.UpdateAdImage());
            }
            else
            {
                UpdateAdImage();
            }
        }

        private void UpdateAdImage()
        {
            try
            {
                // The feed is fetched synchronously on whatever thread the callback runs on.
                var feedReader = new FeedReader();
                var feedItems = feedReader.RetrieveFeed("http://www.nytimes.com/services/xml/rss/nyt/International.xml");
                foreach (var feedItem in feedItems)
                {
                    // "g" prints the general short date and short time in the current culture,
                    // then a tab and the item title.
                    Console.WriteLine(string.Format("{0}\t{1}", feedItem.Date.ToString("g"), feedItem.Title));
                }
            }
            catch (Exception ex)
            {
                // Catching here keeps a failed fetch from escaping into the timer callback, so the
                // next tick tries again.
                Log.Error("Error during update ad image", ex);
            }
        }
    }
}
