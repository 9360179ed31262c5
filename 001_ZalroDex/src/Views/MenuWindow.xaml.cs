using System.Windows;

namespace ZalroDex.Views {
    public class MenuWindow : Window
    {
        /// <summary>
        /// Flag on the menu window base class for subclasses and callers.
        /// </summary>
        public bool DontShutdownOnClose { get; set; }

        public MenuWindow()
        {

        }
    }
}
