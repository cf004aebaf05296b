using System.Windows;

namespace BELMENIA.BaseKeyboardApplication
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        private static System.Threading.Mutex mutex;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // A named mutex held while the app runs keeps a second copy from starting.
            mutex = new System.Threading.Mutex(false, "evveno");
            // A timeout of 0 tests ownership at once without blocking.
            if (!mutex.WaitOne(0, false))
            {
                System.Windows.MessageBox.Show("evvenoは既に起動しています。\r\n多重起動はできません。",
                    "evveno：多重起動エラー");
                mutex.Close();
                // Set to null so that Application_Exit does not release a mutex this process does
                // not own.
                mutex = null;
                this.Shutdown();
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            if (mutex != null)
            {
                // Only the process that owns the mutex reaches this line, and it frees the mutex
                // here for the next launch.
                mutex.ReleaseMutex();
                mutex.Close();
            }
        }
    }
}
