/*
 * Runs the chat program's sign-up, login, signature and chat SQL against the live database, in the
 * order the windows issue it, on one open connection. Each run makes a fresh user name, so rows
 * left by other runs don't clash with the duplicate checks. Query and NonQuery build a
 * parameterized command on the shared connection. The finally block removes the run's messages and
 * user even when an assertion fails.
 */
using System;
using System.Configuration;
using MySql.Data.MySqlClient;
using Xunit;

namespace Chatting_Room.Tests
{
    // 各窗口的 SQL 原样发往 chattingroom.sql 建好的库, 连接字符串取自 Chatting_Room.exe.config
    public class DatabaseTests
    {
        /// <summary>
        /// Reads the program's own config file, found next to the assembly holding GlobalMethods,
        /// rather than the test host's config.
        /// </summary>
        readonly string connectionString = ConfigurationManager.OpenExeConfiguration(typeof(GlobalMethods).Assembly.Location)
            .ConnectionStrings.ConnectionStrings["chattingroom"].ConnectionString;
        /// <summary>
        /// The tick count modulo 10^12 keeps the name to at most 13 characters; ticks ending in
        /// 000123456789 give "t123456789".
        /// </summary>
        readonly string user = "t" + DateTime.Now.Ticks % 1000000000000;

        /// <summary>
        /// The caller must dispose the reader before issuing the next command, because the
        /// connection allows only one open reader; each block below does this with using.
        /// </summary>
        MySqlDataReader Query(MySqlConnection conn, string sql, params MySqlParameter[] parameters)
        {
            MySqlCommand cmd = new MySqlCommand(sql, conn);
            cmd.Parameters.AddRange(parameters);
            return cmd.ExecuteReader();
        }

        /// <summary>
        /// Returns the auto-increment ID of an insert; callers ignore it for update and delete.
        /// </summary>
        long NonQuery(MySqlConnection conn, string sql, params MySqlParameter[] parameters)
        {
            MySqlCommand cmd = new MySqlCommand(sql, conn);
            cmd.Parameters.AddRange(parameters);
            cmd.ExecuteNonQuery();
            return cmd.LastInsertedId;
        }

        [Fact]
        public void SignupLoginSignatureAndChatRoundTrip()
        {
            string email = user + "@example.com";
            using (MySqlConnection conn = new MySqlConnection(connectionString))
            {
                conn.Open();
                try
                {
                    // 注册: 查重后插入
                    using (MySqlDataReader reader = Query(conn, "select * from logininfo where username=@username", new MySqlParameter("@username", user)))
                        Assert.False(reader.Read());
                    using (MySqlDataReader reader = Query(conn, "select * from logininfo where emailaddr=@emailaddr", new MySqlParameter("@emailaddr", email)))
                        Assert.False(reader.Read());
                    NonQuery(conn, "insert into logininfo(username,password,emailaddr)" + "values(@username,@password,@emailaddr)",
                        new MySqlParameter("@username", user), new MySqlParameter("@password", "abc123!"), new MySqlParameter("@emailaddr", email));
                    using (MySqlDataReader reader = Query(conn, "select * from logininfo where emailaddr=@emailaddr", new MySqlParameter("@emailaddr", email)))
                        Assert.True(reader.Read());

                    // 登录与主窗口 MySqlInit
                    using (MySqlDataReader reader = Query(conn, "select * from logininfo where username='" + MySqlHelper.EscapeString(user) + "'"))
                    {
                        Assert.True(reader.Read());
                        Assert.Equal("abc123!", reader["password"].ToString());
                        // The insert sets neither HeadID nor Sign, so these asserts check the
                        // column defaults: head image 1 and an empty signature.
                        Assert.Equal(1, Convert.ToInt32(reader["HeadID"]));
                        Assert.Equal("", reader["Sign"].ToString());
                    }

                    // 个性签名
                    NonQuery(conn, "update logininfo set Sign='" + MySqlHelper.EscapeString("今天'好'心情") + "' where username='" + MySqlHelper.EscapeString(user) + "'");
                    using (MySqlDataReader reader = Query(conn, "select * from logininfo where username='" + MySqlHelper.EscapeString(user) + "'"))
                    {
                        Assert.True(reader.Read());
                        Assert.Equal("今天'好'心情", reader["Sign"].ToString());
                    }

                    // 聊天: 发送; 首次只取最新一条, 之后取上次以来的每一条
                    string time = DateTime.Now.ToString("G");
                    string send = "insert into message(FromUserID,ToUserID,Message,MessageTypeID,MessageDateTime)" + "values(@FromUserID,'2',@Message,'1',@MessageDateTime)";
                    // An empty @ID turns into NULL through nullif, so "ID > NULL" matches nothing
                    // and only the newest row comes back. With @ID = 5, rows 6 and 7 come back.
                    // Row 7 is also the max, but the OR returns it only once.
                    string update = "select  ID, FromUserID, Message, MessageDateTime from message where ID > nullif(@ID, '') or ID = (select max(id) from message) order by ID";
                    long Send(string text) => NonQuery(conn, send, new MySqlParameter("@FromUserID", user), new MySqlParameter("@Message", text), new MySqlParameter("@MessageDateTime", time));
                    // The first message's ID becomes the last-seen marker for the follow-up poll.
                    long seen = Send("你好，聊天室");
                    Send("第二条");
                    Send("第三条");
                    // A first poll expects the newest row in the whole table to be this run's
                    // third message.
                    using (MySqlDataReader reader = Query(conn, update, new MySqlParameter("@ID", "")))
                    {
                        Assert.True(reader.Read());
                        Assert.Equal(user, reader["FromUserID"].ToString());
                        Assert.Equal("第三条", reader["Message"].ToString());
                        Assert.Equal(time, reader["MessageDateTime"].ToString());
                        Assert.False(reader.Read());
                    }
                    // Polling from the first message's ID must return exactly the second and third
                    // messages, in ID order.
                    using (MySqlDataReader reader = Query(conn, update, new MySqlParameter("@ID", seen.ToString())))
                    {
                        Assert.True(reader.Read());
                        Assert.Equal("第二条", reader["Message"].ToString());
                        Assert.True(reader.Read());
                        Assert.Equal("第三条", reader["Message"].ToString());
                        Assert.False(reader.Read());
                    }
                }
                finally
                {
                    // Messages are deleted by sender name before the user row, so no chat rows
                    // remain for that name.
                    NonQuery(conn, "delete from message where FromUserID=@user", new MySqlParameter("@user", user));
                    NonQuery(conn, "delete from logininfo where username=@user", new MySqlParameter("@user", user));
                }
            }
        }
    }
}
