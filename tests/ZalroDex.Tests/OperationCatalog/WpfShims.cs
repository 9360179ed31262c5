// Test doubles for the two WPF types that the linked style editor calls, so that its rules run on
// net10.0: the message box records what it was asked to show, and the culture-name dialog hands
// its rows to the test, which answers like a user.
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
        Warning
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
}
