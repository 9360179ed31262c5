/*
 * Implements a MediaElement that plays media from the URL in MediaUrl, caching it in a local
 * folder under the URL's last path segment. An existing cached file is always used regardless of
 * age; otherwise the media downloads to a GUID-named temp file, is moved into place under a lock
 * and then set as Source. Errors are swallowed throughout.
 */
using System;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Controls
{
    public class CachedVideo : MediaElement
    {

        private const string CacheFolder = @"C:\temp";

        public string MediaUrl
        {
            get { return (string)GetValue(MediaUrlProperty); }
            set { SetValue(MediaUrlProperty, value); }
        }
        public static readonly DependencyProperty MediaUrlProperty =
            DependencyProperty.Register("MediaUrl", typeof(string),
            typeof(CachedVideo), new PropertyMetadata("",
            new PropertyChangedCallback(MediaUrlPropertyChanged)));
        static CachedVideo()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CachedVideo),
                new FrameworkPropertyMetadata(typeof(CachedVideo)));
        }

        /// <summary>
        /// Shared by all CachedVideo instances only; it is separate from CachedImage's lock.
        /// </summary>
        readonly static object SafeCopy = new object();
        private static void MediaUrlPropertyChanged(
            DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var mediaUrl = (string)e.NewValue;
            if (string.IsNullOrEmpty(mediaUrl)) return;
            var uri = new Uri(mediaUrl);

            // Same key rule as CachedImage: the last URL segment under the same folder.
            var localFile = string.Format(Path.Combine(CacheFolder, uri.Segments[uri.Segments.Length - 1]));
            var tempFile = string.Format(Path.Combine(CacheFolder, Guid.NewGuid().ToString()));
            // No freshness check here; a cached file is used however old it is.
            if (File.Exists(localFile))
            {
                SetSource((CachedVideo)obj, localFile);
            }
            else

            {
                var webClient = new WebClient();
                webClient.DownloadFileCompleted += (sender, args) =>
                {
                    if (args.Error != null)
                    {
                        // Failed download: remove the partial temp file and leave Source as it
                        // was.
                        try { File.Delete(tempFile); }
                        catch (Exception) { }
                        return;
                    }
                    lock (SafeCopy)
                    {
                        // Move without a prior delete. If localFile appeared meanwhile, the Move
                        // throws, the temp file stays behind, and the existing file is played.
                        try { File.Move(tempFile, localFile); }
                        catch (Exception) { }
                    }
                    SetSource((CachedVideo)obj, localFile);
                };
                try { webClient.DownloadFileAsync(uri, tempFile); }
                catch (Exception) { }
            }
        }
        /// <summary>
        /// Any failure creating the Uri leaves the previous Source in place.
        /// </summary>
        private static void SetSource(MediaElement inst, string path)
        {
            try { inst.Source = new Uri(path); }
            catch (Exception) { }
        }
    }
}
