// Test doubles for the WPF, window and image-upload types that the linked catalog editors (the CBD
// beverage style editor, the wine editor) name, so that their rules run on net10.0: the message
// box records what it was asked to show, and the culture-name dialog hands its rows to the test,
// which answers like a user. The other dialogs answer "cancel"; the logo upload types are never
// reached by the tests and only let the editors compile.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZalroDex.Operation.Models;

namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK
    }

    public enum MessageBoxImage
    {
        Warning,
        Error
    }

    public enum MessageBoxResult
    {
        OK
    }

    public static class MessageBox
    {
        public static readonly List<string> Shown = new List<string>();

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            Shown.Add(messageBoxText);
            return MessageBoxResult.OK;
        }
    }

    public class RoutedEventArgs : EventArgs
    {
        public object Source { get; set; }
    }

    public class FrameworkElement
    {
        public object DataContext { get; set; }
    }
}

namespace System.Windows.Controls
{
    public class TextBox
    {
        public string Text { get; set; }
    }
}

namespace System.Windows.Input
{
    public class Cursor
    {
    }

    public static class Cursors
    {
        public static readonly Cursor Wait = new Cursor();
    }

    public static class Mouse
    {
        public static Cursor OverrideCursor { get; set; }
    }
}

namespace ZalroDex.Operation.Controls
{
    public class CultureSpecificNameWindow
    {
        /// <summary>
        /// What the user does with the dialog; the result is what ShowDialog returns.
        /// </summary>
        public static Func<CultureSpecificNameWindow, bool?> User;

        public string DefaultName { get; set; }

        public ObservableCollection<CultureSpecificValue> CultureSpecificNames { get; set; }

        public bool? ShowDialog()
        {
            return User(this);
        }
    }

    public class UploadImageControl
    {
        public System.Windows.Controls.TextBox imageFileName { get; } = new System.Windows.Controls.TextBox();

        public bool? ShowDialog() => false;
    }
}

namespace ZalroDex.Operation.Views.WineViews
{
    public class WineryWindow
    {
        public bool IsVisible { get; set; }

        public bool? ShowDialog() => false;

        public void Close()
        {
        }
    }

    public class GrapeVarietalWindow
    {
        public bool? ShowDialog() => false;
    }
}

namespace ZalroDex.Operation.Utilities
{
    public class S3FileUpload
    {
        public string UploadFile(string fileName, string bucketName, string objectId) => throw new NotSupportedException();
    }
}

namespace ImageProcessor
{
    public class ImageFactory : IDisposable
    {
        public ImageFactory Load(System.IO.Stream stream) => this;
        public ImageFactory BackgroundColor(System.Drawing.Color color) => this;
        public ImageFactory Resize(Imaging.ResizeLayer layer) => this;
        public ImageFactory Format(Imaging.Formats.ISupportedImageFormat format) => this;
        public ImageFactory Save(System.IO.Stream stream) => this;

        public void Dispose()
        {
        }
    }
}

namespace ImageProcessor.Imaging
{
    public enum ResizeMode
    {
        Pad
    }

    public enum AnchorPosition
    {
        Center
    }

    public class ResizeLayer
    {
        public ResizeLayer(System.Drawing.Size size, ResizeMode resizeMode = ResizeMode.Pad, AnchorPosition anchorPosition = AnchorPosition.Center)
        {
        }
    }
}

namespace ImageProcessor.Imaging.Formats
{
    public interface ISupportedImageFormat
    {
    }

    public class PngFormat : ISupportedImageFormat
    {
        public int Quality { get; set; }
    }
}
