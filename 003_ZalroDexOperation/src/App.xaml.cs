using System.IO;

namespace ZalroDex.Operation
{
    /// <summary>
    /// Interaction logic for App: the program starts on the sign-in window.
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Makes the executable's folder the working directory, so relative paths such as the
        /// log4net config file resolve beside the exe wherever it was launched from.
        /// </summary>
        public App()
        {
            string dir = Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().Location).FullName;
            Directory.SetCurrentDirectory(dir);
        }
    }
}
