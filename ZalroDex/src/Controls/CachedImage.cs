/*
 * Implements an Image control that shows a picture from the URL in ImageUrl and keeps a local copy
 * in a cache folder, named after the URL's last path segment. When the URL changes, an existing
 * cached file is shown directly. The exception is a URL starting with the downloader's S3Location
 * whose remote last-modified time is newer than the cached file's creation time. Otherwise the
 * file is downloaded to a GUID-named temp file, then moved over the cached file under a shared
 * lock, and shown. Failures while downloading, moving or loading are swallowed, so the control
 * simply keeps its previous Source.
 */
using System;
using ZalroDex.Utility;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ZalroDex.Controls
{
    public class CachedImage : Image
    {
        /// <summary>
        /// Folder that holds both finished cached files and in-progress temp downloads.
        /// </summary>
        private const string CacheFolder = @"C:\temp";

        /// <summary>
        /// One instance shared by every CachedImage, created once in the static constructor; it
        /// supplies S3Location and the remote last-modified lookup.
        /// </summary>
        private static S3FileDownload _s3FileDownload;
        public string ImageUrl
        {
            get { return (string)GetValue(ImageUrlProperty); }
            set { SetValue(ImageUrlProperty, value); }
        }
        /// <summary>
        /// Defaults to an empty string; each change runs ImageUrlPropertyChanged, which ignores
        /// null or empty values.
        /// </summary>
        public static readonly DependencyProperty ImageUrlProperty =
            DependencyProperty.Register("ImageUrl", typeof(string),
            typeof(CachedImage), new PropertyMetadata("",
            new PropertyChangedCallback(ImageUrlPropertyChanged)));
        static CachedImage()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CachedImage),
                new FrameworkPropertyMetadata(typeof(CachedImage)));
            _s3FileDownload = new S3FileDownload();
        }

        /// <summary>
        /// One lock for all instances, so two finished downloads never interleave their
        /// delete-and-move steps.
        /// </summary>
        readonly static object SafeCopy = new object();
        /// <summary>
        /// Being async void, this returns to the property system at the first await, and the
        /// remaining steps run later.
        /// </summary>
        private static async void ImageUrlPropertyChanged(
            DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var url = (string)e.NewValue;
            if (string.IsNullOrEmpty(url)) return;
            var uri = new Uri(url);

            var localFile = string.Format(Path.Combine(CacheFolder, uri.Segments[uri.Segments.Length - 1]));
            var tempFile = string.Format(Path.Combine(CacheFolder, Guid.NewGuid().ToString()));

            string bucket = string.Empty;
            string fileName = string.Empty;

            bool isS3File;
            
            if (url.StartsWith(_s3FileDownload.S3Location))
            {
                // For "host/bucket/pic.png", Segments is "/", "bucket/", "pic.png", so index 1
                // without its slash is the bucket and index 2 the file name.
                bucket = uri.Segments[1].Replace("/", "");
                fileName = uri.Segments[2];
                isS3File = true;
            }
            else
            {
                isS3File = false;
            }

            if (File.Exists(localFile))
            {
                bool needsDownloadAnyway = false;
                if (!string.IsNullOrEmpty(fileName) && isS3File)
                {
                    {
                        bucket = uri.Segments[1].Replace("/", "");
                        fileName = uri.Segments[2];

                        // Runs the lookup off the calling thread; a null result skips the
                        // comparison and keeps the cached file.
                        DateTime? imageLastModified = await Task.Run(() => _s3FileDownload.ImageLastModified(bucket, fileName));
                        if (imageLastModified != null && imageLastModified > File.GetCreationTimeUtc(localFile))
                        {
                            needsDownloadAnyway = true;
                        }
                    }
                }
                if (!needsDownloadAnyway)
                {
                    SetSource((CachedImage)obj, localFile);
                    return;
                }
            }

            var webClient = new WebClient();
            webClient.DownloadFileCompleted += (sender, args) =>
            {
                if (args.Error != null)
                {
                    // A failed download discards the partial temp file and leaves Source
                    // unchanged.
                    try { File.Delete(tempFile); }
                    catch (Exception) { }
                    return;
                }
                lock (SafeCopy)
                {
                    try
                    {
                        // The delete comes first because File.Move throws if the destination
                        // exists; any error here is swallowed, and SetSource still tries whatever
                        // is at localFile.
                        File.Delete(localFile);
                        File.Move(tempFile, localFile);
                    }
                    catch (Exception) { }
                }
                SetSource((CachedImage)obj, localFile);
            };

            // Exceptions raised while starting the download are swallowed, so nothing is shown.
            try { webClient.DownloadFileAsync(uri, tempFile); }
            catch (Exception ex)
            {
                // eat away the errors.
            }
        }
        private static void SetSource(Image inst, string path)
        {
            try { inst.Source = new BitmapImage(new Uri(path)); }
            catch (Exception) { }
        }
    }
}
