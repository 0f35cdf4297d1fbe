/*
 * Runs the login window: a background loop pings the server, a UI timer shows the result, and
 * login and signup only proceed once that result reads as connected. The ping thread writes its
 * status into the shared field ErrormsgText about once per second. Every two seconds the
 * DispatcherTimer copies that text into ErrorMsg, because only the UI thread may touch the
 * control. Login then looks up the typed name in logininfo and compares the stored password. On a
 * match it saves the remember flag, the last password and the last user to the exe configuration,
 * opens MainWindow and closes this window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using MySql.Data.MySqlClient;

namespace Chatting_Room
{
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// Runs ServerUpdate; it is marked as a background thread so its endless loop does not keep
        /// the process alive after the windows close.
        /// </summary>
        System.Threading.Thread ServerSta;
        System.Timers.Timer ProjTimer = new System.Timers.Timer();
        /// <summary>
        /// Ticks on the UI thread, so its handler may write to ErrorMsg, which the ping thread must
        /// not do.
        /// </summary>
        DispatcherTimer m_timer;
        MySqlDataReader reader;
        System.Net.Sockets.Socket Servers1 = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
        byte[] resServer1 = new byte[1024];
        /// <summary>
        /// Shared status text: the ping thread writes it and timer_Tick reads it. Until the first
        /// ping finishes, a tick copies this empty string, so login and signup stay blocked.
        /// </summary>
        string ErrormsgText = "";
        MYSQLDB db = new MYSQLDB();
        public LoginWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DragMove may only be called while the left button is held, hence the check.
        /// </summary>
        private void TopMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // Pinging starts before the timer so the shared text can be filled before the first
            // tick.
            ServerSta = new System.Threading.Thread(ServerUpdate);
            ServerSta.IsBackground = true;
            ServerSta.Start();


            m_timer = new DispatcherTimer();
            m_timer.Tick += new EventHandler(timer_Tick);
            // With the one-second ping loop and this two-second tick, the shown status can lag the
            // real one by about three seconds plus the ping time.
            m_timer.Interval = TimeSpan.FromMilliseconds(2000);
            m_timer.Start();

            // Prefills the name saved by the last successful login.
            tUserName.Text = System.Configuration.ConfigurationManager.AppSettings["LastUser"];
            // The password is restored only when the flag is exactly "Rem"; any other value,
            // including a missing key, leaves the box unchecked.
            if (System.Configuration.ConfigurationManager.AppSettings["IsRemPassword"] == "Rem")
            {
                tUserPassword.Password = System.Configuration.ConfigurationManager.AppSettings["LastPassword"];
                RemPassword.IsChecked = true;
            }
            else
            {
                RemPassword.IsChecked = false;
            }

        }

        private void Login()
        {
            // Returns silently unless the shown status is exactly the success text set by
            // CheckIPState, for example while offline or before the first tick.
            if (ErrorMsg.Text != "网络连接成功")
            {
                return;
            }
            // EscapeString escapes quotes so the name stays inside the quoted literal; a null Text
            // becomes an empty name.
            string sql = "select * from logininfo where username='" + MySqlHelper.EscapeString(tUserName.Text ?? "") + "'";
            reader = db.QueryCommand(sql);
            // A null reader is handled as a database connection error.
            if (reader == null)
            {
                MessageBox.Show("数据库连接错误");
                return;
            }
            // Only the first matching row is read; with no row the user-not-found message is
            // shown.
            if (reader.Read())
            {
                PublicClass.pUserPassword = reader["password"].ToString();
                db.CloseDB();
                // This is an exact, case-sensitive comparison of the typed password with the
                // stored value.
                if (tUserPassword.Password == PublicClass.pUserPassword)

                {
                    this.LoginButton.Content = "正在登陆...";
                    // The checkbox is saved as the flag first. RefreshSection then drops the
                    // cached appSettings so the read below sees the value just saved.
                    if (RemPassword.IsChecked == true)
                    {
                        // The IsRemPassword key must already exist in the exe configuration,
                        // because Settings[...] returns null for an unknown key.
                        System.Configuration.Configuration cfa = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
                        cfa.AppSettings.Settings["IsRemPassword"].Value = "Rem";
                        cfa.Save();
                        System.Configuration.ConfigurationManager.RefreshSection("appSettings");
                    }
                    else
                    {
                        System.Configuration.Configuration cfa = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
                        cfa.AppSettings.Settings["IsRemPassword"].Value = "";
                        cfa.Save();
                        System.Configuration.ConfigurationManager.RefreshSection("appSettings");
                    }
                    // This reads the flag just refreshed, so the saved password follows the
                    // checkbox: the typed password when checked, an empty one otherwise.
                    if (System.Configuration.ConfigurationManager.AppSettings["IsRemPassword"] == "Rem")
                    {
                        System.Configuration.Configuration cfa = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
                        cfa.AppSettings.Settings["LastPassword"].Value = tUserPassword.Password;
                        cfa.Save();
                        System.Configuration.ConfigurationManager.RefreshSection("appSettings");
                    }
                    else
                    {
                        System.Configuration.Configuration cfa = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
                        cfa.AppSettings.Settings["LastPassword"].Value = "";
                        cfa.Save();
                        System.Configuration.ConfigurationManager.RefreshSection("appSettings");
                    }
                    // MainWindow reads this name on load to fetch the user's profile.
                    PublicClass.pUserName = tUserName.Text;
                    System.Configuration.Configuration cf = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
                    cf.AppSettings.Settings["LastUser"].Value = tUserName.Text;
                    cf.Save();
                    System.Configuration.ConfigurationManager.RefreshSection("appSettings");
                    // The main window is shown before this one closes.
                    MainWindow MainWindow1 = new MainWindow();
                    MainWindow1.Show();
                    this.Close();

                }
                else//密码错误
                {
                    MessageBox.Show("密码错误！");
                }

            }
            else//未查询到用户名
            {
                MessageBox.Show("用户不存在！");
            }

        }

        /// <summary>
        /// Pressing Enter anywhere in the window takes the same path as the login button.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Login();
            }
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Mini_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void Signup_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same network gate as Login.
            if (ErrorMsg.Text != "网络连接成功")
            {
                return;
            }
            Signup s = new Signup();
            s.Show();
            // The position is copied after Show so the signup window opens where this one stood.
            s.Left = this.Left;
            s.Top = this.Top;
            this.Close();

        }

        /// <summary>
        /// Writes the result through ref into the caller's variable; the ping thread passes
        /// ErrormsgText.
        /// </summary>
        private void CheckIPState(string strIP, ref string strState)
        {
            if (GlobalMethods.IsPingSuccess(strIP))
            {
                strState = "网络连接成功";
            }
            else
            {
                strState = "网络连接失败，请检查网络配置";
            }


        }

        /// <summary>
        /// Loops forever on the background thread and re-reads ServerAddress on every pass.
        /// </summary>
        private void ServerUpdate()
        {

            while (true)
            {
                CheckIPState(System.Configuration.ConfigurationManager.AppSettings["ServerAddress"], ref ErrormsgText);
                System.Threading.Thread.Sleep(1000);

            }

        }

        void timer_Tick(object sender, EventArgs e)
        {
            // Any exception is swallowed, so a failed update leaves the previous text and the
            // timer keeps ticking.
            try
            {

                ErrorMsg.Text = ErrormsgText;
            }
            catch
            {
                return;
            }

        }


        private void Login_Click(object sender, RoutedEventArgs e)
        {
            Login();
        }

        private void Forget_Click(object sender, MouseEventArgs e)
        {
            // Only a left-button press shows the notice.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                MessageBox.Show("忘记密码功能正在开发");
            }
        }
    }
}
