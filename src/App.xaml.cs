/*
 * Allows only one copy of the app to run. At startup it takes a named system mutex, and if another
 * process already holds that name it shows a notice and ends the process.
 */
using System;
using System.Threading;
using System.Windows;

namespace Chatting_Room
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        private Mutex mutex;

        public App()
        {
            Startup += App_Startup;
        }
        private void App_Startup(object sender, StartupEventArgs e)
        {
            //判断是否已经打开
            bool isnew;
            // The mutex is stored in a field so it stays referenced while the app runs. isnew
            // comes back false when another process already owns the name.
            mutex = new Mutex(true, "Chatting_Room", out isnew);

            if (isnew==false)
            {
                MessageBox.Show("聊天室已打开，请关闭后重试!");
                Environment.Exit(0);
            }
        }
    }
}
