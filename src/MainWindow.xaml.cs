/*
 * Runs the main window after login. On load it reads the user's HeadID and Sign from logininfo
 * into PublicClass and shows the signature in a button and in a hidden text box. Clicking the
 * button swaps in the text box. Pressing Enter writes the text back only if it differs from
 * UserSigText_ex, reads it back, then swaps the button in again. UserSigText_ex carries the last
 * known signature between the load and edit handlers. The window also cycles the head picture and
 * opens chat windows.
 */
using System;
using System.Configuration;
using System.Windows;
using System.Windows.Input;
using MySql.Data.MySqlClient;

namespace Chatting_Room
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Holds the last signature loaded or saved and is compared on Enter to skip unchanged
        /// writes; being static, it is shared by every MainWindow instance.
        /// </summary>
        private static string UserSigText_ex = "";
        MySqlDataAdapter adaptermw;
        MySqlDataReader readermw;
        MYSQLDB db = new MYSQLDB();
        public MainWindow()
        {
            InitializeComponent();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            // Closes every open window of the application, including any open chat windows, not
            // just this one.
            foreach (Window win in Application.Current.Windows)
            {
                win.Close();
            }
        }

        private void Mini_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UserNameDis.Text = PublicClass.pUserName;
            // Relies on pUserName having been set by LoginWindow before this window loads.
            MySqlInit(); 
        }

        private void MySqlInit()
        {
            string SQLStr = "select * from logininfo where username='" + MySqlHelper.EscapeString(PublicClass.pUserName ?? "") + "'";
            readermw = db.QueryCommand(SQLStr);
            if (readermw == null)
            {
                MessageBox.Show("数据库连接错误");
                return;
            }
            // If no row matches, the signature controls and UserSigText_ex keep their prior
            // values.
            if (readermw.Read())
            {
                // The head ID chosen here is the starting point for UserHeadPhoto_Click.
                PublicClass.pUserHeadID = Convert.ToInt32(readermw["HeadID"]);
                PublicClass.pUserSign = readermw["Sign"].ToString();
                db.CloseDB();
                UserSigDisShow.Content = PublicClass.pUserSign;
                UserSigDisText.Text = PublicClass.pUserSign;
                UserSigText_ex = PublicClass.pUserSign;

            }
        }

        private void TopMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void UserHeadPhoto_Click(object sender, RoutedEventArgs e)
        {
            // Advances and wraps the ID, e.g. 100 becomes 101 and then 1, and loads Head/<id>.bmp
            // relative to the app. Only the in-memory ID and the button background change here.
            PublicClass.pUserHeadID++;
            if (PublicClass.pUserHeadID > 100)
            {
                PublicClass.pUserHeadID = 1;
            }
            UserHeadPhoto.Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("Head/" + PublicClass.pUserHeadID + ".bmp", UriKind.Relative)));
        }

        private void TextChat_Click(object sender, RoutedEventArgs e)
        {
            // Each click opens a new, separate chat window.
            ChattingWindow ChatWin = new ChattingWindow();
            ChatWin.Show();
        }


        //更新说明
        private void Version_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The notes are shown only when isreadupdate is exactly "0".
            if (System.Configuration.ConfigurationManager.AppSettings["isreadupdate"] == "0")
            {
                MessageBox.Show("更新版本 V0.20测试版\n更新时间 2024-3-28\n\t1. 增加异步处理逻辑，改善卡顿问题\n\t2. 在服务器定时清理聊天记录脚本，防止爆库", "更新说明");
            }
        }

        private void UserSigDisText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Unchanged text skips the database round trip, but the controls still swap back
                // below.
                if (UserSigText_ex != UserSigDisText.Text)

                {
                    String Str = "update logininfo set Sign='" + MySqlHelper.EscapeString(UserSigDisText.Text ?? "") + "' where username='" + MySqlHelper.EscapeString(PublicClass.pUserName ?? "") + "'";
                    db.NonQueryCommand(Str);
                    db.CloseDB();
                    // The row is read back so the display shows what the database stored.
                    String Str1 = "select * from logininfo where username='" + MySqlHelper.EscapeString(PublicClass.pUserName ?? "") + "'";
                    readermw = db.QueryCommand(Str1);
                    if (readermw == null)
                    {
                        MessageBox.Show("数据库连接错误");
                        return;
                    }
                    if (readermw.Read())
                    {
                        PublicClass.pUserSign = readermw["Sign"].ToString();
                        db.CloseDB();

                    }
                    // If the re-read finds no row, the display falls back to the previous
                    // pUserSign.
                    UserSigDisShow.Content = PublicClass.pUserSign;
                    UserSigDisText.Text = PublicClass.pUserSign;
                    UserSigText_ex = PublicClass.pUserSign;
                }

                // Reached on every Enter except when the reader was null, which returns before the
                // swap.
                UserSigDisShow.Visibility = Visibility.Visible;
                UserSigDisText.Visibility = Visibility.Hidden;
            }
        }

        private void UserSigDisShow_Click(object sender, RoutedEventArgs e)
        {
            UserSigDisShow.Visibility = Visibility.Hidden;
            UserSigDisText.Visibility = Visibility.Visible;
            // Focus puts Enter keystrokes into UserSigDisText_KeyDown.
            UserSigDisText.Focus();
        }
    }
}
