/*
 * Rotates tweets, Instagram posts and the current Spotify song through one menu element, one item
 * every 8 seconds. Each tick re-reads the check-ins from the shared CurrentLocalState, newest
 * first, and keeps the last known song. The three visibility flags form a state machine. A source
 * runs until its list is used up and then hands over to the song, which shows for one tick and
 * then passes on to Instagram and Twitter in turn. The element's parameters can pick a mode that
 * pins the rotation to one source. RotateItem calls itself once after each handover, so the new
 * source shows in the same tick.
 */
using System;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Windows.Controls;
using ZalroDex.Common.Models;
using ZalroDex.Controls;
using ZalroDex.LocalState;
using ZalroDex.Utility;
using log4net;
using System.IO;
using log4net.Config;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using ZalroDex.Services.ServiceInterfaces;

namespace ZalroDex.MenuElementViewModels
{
    [ExportViewModel("SocialMediaMEViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SocialMediaMEViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SocialMediaMEViewModel));
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private IDisposable _itemRotatorSubscription;
        private int _itemRotateFrequency;
        private bool _twitterOnly;
        private bool _instagramOnly;
        private bool _spotifyOnly;
        /// <summary>
        /// Flips each time a song showing ends and picks the next source: true sends the rotation
        /// to Instagram, false to Twitter.
        /// </summary>
        private bool _nowPlayingInstance;
        /// <summary>
        /// Index into the visible source's list. For the song it counts ticks instead, and it is
        /// reset at each handover.
        /// </summary>
        private int _socialIndex;
        /// <summary>
        /// Stays null until the first parameters arrive. SetParameters turns null into an empty
        /// string, so it can tell it has already run.
        /// </summary>
        private string _parameters;

        public string Parameters
        {
            get => _parameters;
            set
            {
                _parameters = value;
                OnPropertyChanged(() => Parameters);
            }
        }
        public List<SocialCheckin> Tweets { get; set; }

        public List<SocialCheckin> InstagramPosts { get; set; }

        public SpotifyNowPlaying SpotifyNowPlaying { get; set; }

        private bool _twitterVisible;
        public bool TwitterVisible
        {
            get => _twitterVisible;
            set
            {
                _twitterVisible = value;
                OnPropertyChanged(() => TwitterVisible);
            }
        }

        private bool _instagramVisible;
        public bool InstagramVisible
        {
            get => _instagramVisible;
            set
            {
                _instagramVisible = value;
                OnPropertyChanged(() => InstagramVisible);
            }
        }

        private bool _spotifyVisible;
        public bool SpotifyVisible
        {
            get => _spotifyVisible;
            set
            {
                _spotifyVisible = value;
                OnPropertyChanged(() => SpotifyVisible);
            }
        }

        private UserControl _socialContent;

        public UserControl SocialContent
        {
            get => _socialContent;
            set
            {
                _socialContent = value;
                OnPropertyChanged(() => SocialContent);
            }
        }

        [ImportingConstructor]
        public SocialMediaMEViewModel(IMediator mediator, IDashboardService dashboardService, ITwitterService twitterService, IInstagramService instagramService)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.exe.log4net"));
            _mediator = mediator;
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
            mediator.Register(this);
            Initialize();
        }

        public void Initialize()
        {
            try
            {
                // A fixed period in seconds. _itemRotateFrequency starts at 0, so the
                // constructor's call always starts the timer, and a repeat call with the same
                // value keeps the existing one.
                var frequency = 8;
                if (_itemRotateFrequency != frequency)
                {
                    _itemRotateFrequency = frequency;

                    IObservable<long> itemRotateTicker = Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(_itemRotateFrequency));
                    if (_itemRotatorSubscription != null) _itemRotatorSubscription.Dispose();
                    _itemRotatorSubscription = itemRotateTicker.ObserveOn(SynchronizationContext.Current).SubscribeWeakly(this, (viewModel, i) => viewModel.RotateItem());
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error initializing Twitter/Instagram stream view model", ex);
            }
        }

        public void RotateItem()
        {
            // Nothing to show yet: there are no check-ins and no song name.
            if (_currentLocalState.SocialCheckins == null && string.IsNullOrEmpty(_currentLocalState.SpotifyNowPlaying?.SongName)) return;

            if (_currentLocalState.SocialCheckins != null)
            {
                Tweets = _currentLocalState
                    .SocialCheckins.Where(sc => sc.SocialNetwork == "Twitter").OrderByDescending(sc => sc.CheckInTime)
                    .ToList();
                InstagramPosts = _currentLocalState
                    .SocialCheckins.Where(sc => sc.SocialNetwork == "Instagram").OrderByDescending(sc => sc.CheckInTime)
                    .ToList();
            }

            // A null song in the state leaves the previous song in place.
            if (_currentLocalState.SpotifyNowPlaying != null) SpotifyNowPlaying = _currentLocalState.SpotifyNowPlaying;

            // In the default mode, both lists must be loaded. An only-mode needs just its own
            // list, and Spotify-only none.
            if (!_instagramOnly && !_spotifyOnly && Tweets == null) return;
            if (!_twitterOnly && !_spotifyOnly && InstagramPosts == null) return;
            // With both lists empty, the content is cleared, unless only the song is shown.
            if (!_spotifyOnly && ((_twitterOnly && Tweets.Count == 0) || (_instagramOnly && InstagramPosts.Count == 0) ||
                 (InstagramPosts.Count == 0 && Tweets.Count == 0)))
            {
                SocialContent = null;
                return;
            }

            // Hands over when the list is used up. In default mode with 2 tweets, 1 post and a
            // song, the sequence is T0, T1, song, I0, song, T0, T1, song, I0, and so on. In
            // Twitter-only mode the index just wraps to 0 and T0 shows again.
            if (TwitterVisible && _socialIndex >= Tweets.Count)
            {
                _socialIndex = 0;
                if (!_twitterOnly)
                {
                    if (!string.IsNullOrEmpty(SpotifyNowPlaying?.SongName)) SpotifyVisible = true;
                    else InstagramVisible = true;

                    TwitterVisible = false;
                    RotateItem();
                    return;
                }
            }
            if (InstagramVisible && _socialIndex >= InstagramPosts.Count)
            {
                _socialIndex = 0;
                if (!_instagramOnly)
                {
                    if (!string.IsNullOrEmpty(SpotifyNowPlaying?.SongName)) SpotifyVisible = true;
                    else TwitterVisible = true;
                    InstagramVisible = false;
                    RotateItem();
                    return;
                }
            }
            // The song shows for a single tick. In Spotify-only mode this branch only resets the
            // index, so the song control is rebuilt every tick with the latest SpotifyNowPlaying.
            if (SpotifyVisible && _socialIndex >= 1)
            {
                _socialIndex = 0;
                _nowPlayingInstance = !_nowPlayingInstance;

                if (!_spotifyOnly)
                {
                    SpotifyVisible = false;
                    if (_nowPlayingInstance)
                    {
                        TwitterVisible = false;
                        InstagramVisible = true;
                    }
                    else
                    {
                        TwitterVisible = true;
                        InstagramVisible = false;
                    }

                    RotateItem();
                    return;
                }
            }

            // Until SetParameters sets a visibility flag, none of the checks above fire and the
            // else branch builds the song control.
            try
            {
                UserControl socialControl;
                if (TwitterVisible)
                {
                    var tweet = Tweets[_socialIndex];
                    if (_currentLocalState.MenuSettings.Is4K)
                        socialControl = new TweetControl4K {TweetStatus = tweet} as UserControl;
                    else
                        socialControl = new TweetControl {TweetStatus = tweet};
                }
                else if (InstagramVisible)
                {
                    _instagramVisible = true;
                    var instance = InstagramPosts[_socialIndex];
                    if (_currentLocalState.MenuSettings.Is4K)
                        socialControl = new InstagramControl4K {InstagramPost = instance} as UserControl;
                    else
                        socialControl = new InstagramControl {InstagramPost = instance};
                }
                else
                {
                    if (_currentLocalState.MenuSettings.Is4K)
                        socialControl = new SpotifyControl4K {SpotifyNowPlaying = SpotifyNowPlaying} as UserControl;
                    else
                        socialControl = new SpotifyControl {SpotifyNowPlaying = SpotifyNowPlaying};
                }

                SocialContent = socialControl;
            }
            catch (Exception)
            {
            }

            // The index advances even when building a control failed, so the next tick moves on.
            _socialIndex++;
        }

        [MediatorMessageSink("setparametersSocialMedia", ParameterType = typeof(string))]
        public void SetParameters(string parameters)
        {
            // Every element's parameters go to every view model of the type; each one keeps the
            // first, which its own element sends right after creating it.
            if (_parameters != null) return;
            // With no parameters the string becomes empty, which keeps the default mode.
            Parameters = parameters ?? string.Empty;
            // The mode flags are parsed only while neither Twitter-only nor Instagram-only is set.
            // Matching ignores case and looks for the text anywhere in the string.
            if (!_twitterOnly && !_instagramOnly)
            {
                _twitterOnly = _parameters.ToLowerInvariant().Contains("twitteronly");
                _instagramOnly = _parameters.ToLowerInvariant().Contains("instagramonly");
                _spotifyOnly = _parameters.ToLowerInvariant().Contains("spotifyonly");
            }

            // Instagram-only wins over Spotify-only, and both Twitter-only and the default mode
            // start on Twitter. Text holding both "instagramonly" and "spotifyonly" therefore
            // starts on Instagram.
            if (_instagramOnly) InstagramVisible = true;
            else if (_spotifyOnly) SpotifyVisible = true;
            else
            {
                TwitterVisible = true;
            }
        }

        [MediatorMessageSink("refreshtwitter")]
        public void RefreshTwitter()
        {
        }
    }
}
