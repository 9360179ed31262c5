/*
 * Turns an asset name bound in the view into a menu icon image by finding the matching entry in
 * the MenuIcons group of the local state's menu display assets. The first time an entry is
 * converted, its image is downloaded through the shared S3FileDownload and stored on that entry as
 * a BitmapImage, so later bindings reuse it without another download. Both shared helpers are
 * created once, in the static constructor.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using ZalroDex.Common.Models;
using ZalroDex.LocalState;
using ZalroDex.Utility;

namespace ZalroDex.Converters
{
    public class AssetIconConverter : IValueConverter
    {
        private const string CacheFolder = @"C:\temp";

        private static readonly CurrentLocalState CurrentLocalState;
        private static readonly S3FileDownload S3FileDownload;

        static AssetIconConverter()
        {
            if (CurrentLocalState == null)
                CurrentLocalState = CurrentLocalState.GetCurrentLocalState();
            if (S3FileDownload == null)
                S3FileDownload = new S3FileDownload();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string assetGroup = AssetGroups.MenuIcons.ToString();
            // The cast throws for any non-string value; a null or empty name returns null without
            // touching the local state.
            var assetName = (string)value;
            if (string.IsNullOrEmpty(assetName))
                return null;

            // A match needs the same name and an AssetGroup whose text equals "MenuIcons"; a null
            // asset list or no match gives a null result.
            var icon = CurrentLocalState.MenuDisplayAssets?.FirstOrDefault(mda => mda.AssetName == assetName && (string.IsNullOrEmpty(assetGroup) || assetGroup == mda.AssetGroup.ToString()));
            if (icon != null)
            {
                // The downloaded image is cached on the asset entry itself, so each icon is
                // fetched at most once while that entry lives in the local state.
                if (icon.BitmapImage == null)
                {
                    MemoryStream memoryStream = S3FileDownload.DownloadImage("selnoniamenudisplayassets", icon.ImageFilePath);

                    var bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = memoryStream;
                    bitmapImage.EndInit();
                    icon.BitmapImage = bitmapImage;
                }
                return (BitmapImage)icon.BitmapImage;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
