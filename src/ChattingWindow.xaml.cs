/*
 * Runs the chat window. A one-second timer keeps a formatted timestamp string up to date. A second
 * one-second timer polls the message table on a background task and appends rows posted by other
 * users to the receive box. Sending shows the text locally first, then inserts a row stamped with
 * that timestamp. Poll progress lives in static fields, so every ChattingWindow instance in the
 * process shares the last-seen message id.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using MySql.Data.MySqlClient;

namespace Chatting_Room
{
    /// <summary>
    /// Result carrier for one poll: the background task fills it, and UpdateMsg copies the values
    /// into the window's fields afterwards.
    /// </summary>
    internal class ChattingWindowClass
    {
        public string updatemessage;
        public bool isupdate;
    }
    /// <summary>
    /// ChattingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChattingWindow : Window
    {
        public static string SendTextContent = "";
        public static string systemtime = "";

        DispatcherTimer m_mTime;//系统时间定时器
        /// <summary>
        /// Empty until the first poll; the query below turns the empty value into NULL.
        /// </summary>
        static string newestmessageid = "";         //当前消息id
        static string newestmessageid_ex = "";        //上一次消息id,若不大于当前消息id则更新消息
        static string newestuserid = "";            //发送用户
        static string newestdatetime = "";          //发送时间
        static string newestmessagetext = "";       //发送消息
        /// <summary>
        /// Its Tick handler reads prisupdate and prupdatemessage, which UpdateMsg fills in.
        /// </summary>
        DispatcherTimer m_mTimemessage;//消息更新定时器

        /// <summary>
        /// Pending text from the last finished poll, shown and cleared by the message timer.
        /// </summary>
        private string prupdatemessage;
        private bool prisupdate;

        MYSQLDB db = new MYSQLDB();

        public ChattingWindow()
        {
            InitializeComponent();
        }
        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void Mini_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
        private void Max_Click(object sender, RoutedEventArgs e)
        {
            if (WindowState == WindowState.Normal)
            {
                WindowState = WindowState.Maximized;
                MaxButton.Content = "▣";

            }
            else if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
                MaxButton.Content = "□";
            }
        }
        private void TopMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)//鼠标左键是否按下
            {
                DragMove();
            }
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //初始化系统时间定时器
            m_mTime = new DispatcherTimer();
            m_mTime.Tick += new EventHandler(mTime_Tick);
            m_mTime.Interval = TimeSpan.FromSeconds(1);
            m_mTime.Start();
            // Runs the tick once right away, so systemtime is filled before any send can happen in
            // the first second.
            mTime_Tick(m_mTime, EventArgs.Empty);
            //初始化消息定时器
            m_mTimemessage = new DispatcherTimer();
            m_mTimemessage.Tick += new EventHandler(mTimeMessage_Tick);
            m_mTimemessage.Interval = TimeSpan.FromSeconds(1);
            m_mTimemessage.Start();

        }
        private void Window_Closed(object sender, EventArgs e)
        {
            m_mTime.Stop();
            m_mTimemessage.Stop();
        }
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SendMsgShow()
        {
            // Own messages are shown here directly, because the poll skips rows whose sender
            // equals pUserName.
            ShowMsg(PublicClass.pUserName + "(" + ChattingWindow.systemtime + ")\n" + SendTextBox.Text);
            ChattingWindow.SendTextContent = SendTextBox.Text;
            SendMsg();
            // Cleared only after SendMsg, because SendMsg reads SendTextBox.Text itself.
            SendTextBox.Text = "";
        }
        private void SendMsg()
        {
            
            // ToUserID and MessageTypeID are fixed literals. MessageDateTime is the "G"-formatted
            // local time string, not a database timestamp.
            string sql = "insert into message(FromUserID,ToUserID,Message,MessageTypeID,MessageDateTime)" +
                            "values(@FromUserID,'2',@Message,'1',@MessageDateTime)";
            db.NonQueryCommand(sql,
                new MySqlParameter("@FromUserID", PublicClass.pUserName),
                new MySqlParameter("@Message", SendTextBox.Text),
                new MySqlParameter("@MessageDateTime", ChattingWindow.systemtime));
            db.CloseDB();
        }

        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            if (SendTextBox.Text == "")
            {
                return;
            }
            SendMsgShow();

        }

        //系统时间
        private void mTime_Tick(object sender, EventArgs e)
        {
            ChattingWindow.systemtime = System.DateTime.Now.ToString("G");
        }
        //消息更新
        private void mTimeMessage_Tick(object sender, EventArgs e)
        {

            // UpdateMsg is async void and is not awaited, so the flag checked below was set by an
            // earlier poll that has completed. Fetched text appears on a later tick.
            UpdateMsg();
            if (prisupdate == true)
            {
                ShowMsg(prupdatemessage);
                prisupdate = false;

            }
        }

        private async void UpdateMsg()
        {
            ChattingWindowClass chc = new ChattingWindowClass();
            await UpdateMsgTask(chc);
            prupdatemessage = chc.updatemessage;
            prisupdate = chc.isupdate;
        }
        private static async Task UpdateMsgTask(ChattingWindowClass mclass)
        {
            await Task.Run(() =>
           {
               MYSQLDB db = new MYSQLDB();
               // The first poll, with an empty id, compares ID with NULL, so only the newest row
               // matches. Later polls return the rows after the last seen id plus the newest row.
               // Example: last id 41, rows up to 43 give rows 42 and 43. With nothing new, only
               // the row with the last seen id comes back.
               string sql = "select  ID, FromUserID, Message, MessageDateTime from message where ID > nullif(@ID, '') or ID = (select max(id) from message) order by ID";

               MySqlDataReader reader = db.QueryCommand(sql, new MySqlParameter("@ID", newestmessageid));

               //上一次更新后的id
               newestmessageid_ex = newestmessageid;
               // reader is null when QueryCommand failed; the loop is then skipped and no state
               // changes.
               while (reader != null && reader.Read())
               {
                   newestmessageid = reader["ID"].ToString();
                   newestuserid = reader["FromUserID"].ToString();
                   newestdatetime = reader["MessageDateTime"].ToString();
                   newestmessagetext = reader["Message"].ToString();

                   // A row counts as new when its id differs from the id seen before this poll and
                   // it came from another user. The repeated newest row is filtered out by this
                   // check.
                   if (newestmessageid_ex != newestmessageid && newestuserid != PublicClass.pUserName)
                   {
                       mclass.isupdate = true;
                       // Several new rows in one poll are joined with a newline, each as
                       // "user(time)" followed by the text.
                       mclass.updatemessage = (mclass.updatemessage == null ? "" : mclass.updatemessage + "\n") + newestuserid + "(" + newestdatetime + ")\n" + newestmessagetext;
                   }

               }

               // Closing here also ends the reader, which depends on this connection.
               db.CloseDB();
           });
        }
        // 输出获得的消息
        public void ShowMsg(string str)
        {

            ReceiveTextBox.AppendText(str);
            ReceiveTextBox.AppendText("\n");

            // Keeps the latest message visible after each append.
            ReceiveTextBox.ScrollToEnd();

        }

        private void SendTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter sends only non-empty text, the same rule SendButton_Click applies.
            if (e.Key == Key.Enter && SendTextBox.Text != "")
            {
                SendMsgShow();
            }
        }
    }
}
