using System;
using System.Windows;

namespace ZalroDex.Views {
    public class MenuWindow : Window
    {
        /// <summary>
        /// Set on a menu window that is replaced by a new one, so that closing it does not end the
        /// program; closing any other menu window does.
        /// </summary>
        public bool DontShutdownOnClose { get; set; }

        public MenuWindow()
        {

        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (!DontShutdownOnClose)
            {
                Application.Current.Shutdown();
            }
        }
    }
}
