/*
 * Handles the sign-up window. Each input's change handler validates it and marks the result only
 * through the border brush: red for invalid, transparent for valid. Sign-up refuses while any
 * border is red. It then queries for an existing username and email, inserts the new row, and
 * reopens LoginWindow at this window's position. Window_Loaded runs all three validators once, so
 * empty fields start out red.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MySql.Data.MySqlClient;
using System.Windows.Media;

namespace Chatting_Room
{
    /// <summary>
    /// Signup.xaml 的交互逻辑
    /// </summary>
    public partial class Signup : Window
    {

        MYSQLDB db = new MYSQLDB();
        MySqlDataAdapter adapter;
        MySqlDataReader reader;

        public Signup()
        {
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The handlers are called with null event args because they read only the controls.
            // Empty fields fail every rule: name length 0, password length 0, and an empty email
            // does not match the pattern.
            tUserName_TextChanged(tUserName, null);
            tUserPassword_PasswordChanged(tUserPassword, null);
            tEmailAddr_TextChanged(tEmailAddr, null);
        }
        private void LoginMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)//鼠标左键是否按下
            {
                DragMove();
            }
        }
        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void Mini_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            LoginWindow w = new LoginWindow();
            w.Show();
            // The new window is placed after Show, at this window's current position, before this
            // one closes.
            w.Left = this.Left;
            w.Top = this.Top;
            this.Close();
            
        }

        private void Sign_Click(object sender, RoutedEventArgs e)
        {
           
            SignupEvent();

        }

        private void SignupEvent()
        {

            // Relies on the validators having set the borders; nothing is checked again here.
            if(tUserName.BorderBrush==Brushes.Red)
            {
                MessageBox.Show("请检查用户名格式!");
                return;
            }

            if (tUserPassword.BorderBrush == Brushes.Red)
            {
                MessageBox.Show("请检查密码格式!");
                return;
            }

            if (tEmailAddr.BorderBrush == Brushes.Red)
            {
                MessageBox.Show("请检查邮箱号格式!");
                return;
            }


            try
            {
                string sql = "select * from logininfo where username=@username";

                // Any exception in this block, including one from reading a failed query, ends in
                // the catch below, which shows the stack trace.
                reader = db.QueryCommand(sql, new MySqlParameter("@username", tUserName.Text));

                if (reader.Read())
                {
                    MessageBox.Show("用户名已注册！");
                    db.CloseDB();
                    return;
                }

                sql = "select * from logininfo where emailaddr=@emailaddr";

                // This second query makes GetConnection close the connection still held by the
                // first reader.
                reader = db.QueryCommand(sql, new MySqlParameter("@emailaddr", tEmailAddr.Text));

                if (reader.Read())
                {
                    MessageBox.Show("邮箱号已注册！");
                    db.CloseDB();
                    return;
                }

                string sql2 = "insert into logininfo(username,password,emailaddr)" +
                              "values(@username,@password,@emailaddr)";

                // NonQueryCommand has already shown its own error; here the window just closes the
                // connection and stays open.
                if (!db.NonQueryCommand(sql2,
                    new MySqlParameter("@username", tUserName.Text),
                    new MySqlParameter("@password", tUserPassword.Password),
                    new MySqlParameter("@emailaddr", tEmailAddr.Text)))
                {
                    db.CloseDB();
                    return;
                }

                MessageBox.Show("注册成功！");

                LoginWindow w = new LoginWindow();
                w.Show();
                w.Left = Left;
                w.Top = Top;

                db.CloseDB();
                Close();
               
            }
            catch (Exception oe)
            {
                MessageBox.Show(oe.StackTrace);
            }
        }

        private void tUserName_TextChanged(object sender, TextChangedEventArgs e)
        {
           
            bool IfInvalid = false;
            string Test = tUserName.Text;
            // Every character must be a letter or digit. This test is Unicode-aware, so letters
            // from any script pass, but spaces and underscores do not.
            for (int i = 0; i < Test.Length; i++)
            {
                if (!char.IsLetterOrDigit(Test[i]))
                {
                    IfInvalid = true;
                }
            }


            if (IfInvalid==true)
            {
                tUserName.BorderBrush = Brushes.Red;
            }
            else if (tUserName.Text.Length < 2 || tUserName.Text.Length >= 15)
            {
                tUserName.BorderBrush = Brushes.Red;
            }
            else
            {
                tUserName.BorderBrush = Brushes.Transparent;
            }
        }

        private void tEmailAddr_TextChanged(object sender, TextChangedEventArgs e)
        {
            if(!Regex.IsMatch((sender as TextBox).Text, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$"))
            {
                tEmailAddr.BorderBrush = Brushes.Red;
            }
            else
            {
                tEmailAddr.BorderBrush = Brushes.Transparent;
            }
            
        }

        private void tUserPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            
            bool IfInvalid = false;
            string Test = tUserPassword.Password;
            for (int i = 0; i < Test.Length; i++)
            {
                // Letters, digits, punctuation and symbols are allowed; any whitespace or control
                // character turns the border red.
                if (!char.IsLetterOrDigit(Test[i])&&!(char.IsPunctuation(Test[i]))&&!char.IsSymbol(Test[i]))
                {
                    IfInvalid = true;
                }
            }

            if (IfInvalid == true)
            {
                tUserPassword.BorderBrush = Brushes.Red;
            }
            else if (tUserPassword.Password.Length < 6 || tUserPassword.Password.Length > 20)
            {
                tUserPassword.BorderBrush = Brushes.Red;
            }
            else
            {
                tUserPassword.BorderBrush =Brushes.Transparent;
            }
        }
    }
}
