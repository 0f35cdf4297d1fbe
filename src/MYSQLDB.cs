/*
 * Wraps MySQL access using the connection string configured as "chattingroom". Each command call
 * first closes the instance's previous connection, then opens a new one, so one instance keeps at
 * most one open connection. The last command, reader and adapter stay in public fields. Failures
 * are shown in a message box and returned as null or false, and callers call CloseDB once they are
 * done with a reader.
 */
using System;
using System.Data;
using System.Windows;
using MySql.Data.MySqlClient;


namespace Chatting_Room
{
    class MYSQLDB
    {
        //连接数据库字符串
        private string myConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["chattingroom"].ConnectionString;
        public MySqlConnection conn;
        public MySqlCommand cmd;
        public MySqlDataReader reader;
        public MySqlDataAdapter adapter;

        public void GetConnection()
        {

            try
            {

                // Releases the connection from any earlier call on this instance before replacing
                // it.
                CloseDB();
                conn=new MySqlConnection();
                conn.ConnectionString = myConnectionString;
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }

            }
            catch (MySqlException oe)
            {
                // When opening fails, conn exists but stays closed; the command methods then fail
                // or return false.
                MessageBox.Show(oe.Message);
            }
        }
        public void CloseDB()
        {
            
            if (conn !=null&&conn.State == ConnectionState.Open)
            {
                conn.Close();
                // Clears the pool tied to this connection, so the next Open makes a new physical
                // connection.
                MySqlConnection.ClearPool(conn);
            }
        }
        public MySqlDataReader QueryCommand(string sql)
        {
            return QueryCommand(sql, new MySqlParameter[0]);
        }
        public MySqlDataReader QueryCommand(string sql, params MySqlParameter[] parameters)
        {
            try
            {
                GetConnection();
                cmd = new MySqlCommand(sql, conn);
                if (parameters != null)
                {
                    cmd.Parameters.AddRange(parameters);
                }
                // The reader is returned open; the connection must stay open until the caller has
                // read it and called CloseDB.
                reader = cmd.ExecuteReader();
               
                
            }
            catch (Exception oe)
            {
               reader = null;
               MessageBox.Show(oe.Message);
            }

            return reader;
        }
        public bool NonQueryCommand(string sql)
        {
            return NonQueryCommand(sql, new MySqlParameter[0]);
        }
        public bool NonQueryCommand(string sql, params MySqlParameter[] parameters)
        {
            try
            {
                GetConnection();
                // A failed open in GetConnection is only reported, so the state check decides
                // between running the command and returning false.
                if (conn.State == ConnectionState.Open)
                {
                    cmd = new MySqlCommand(sql, conn);
                    if (parameters != null)
                    {
                        cmd.Parameters.AddRange(parameters);
                    }
                    cmd.ExecuteNonQuery();
                    return true;
                }

            }
            catch (Exception oe)
            {
               
                MessageBox.Show(oe.Message);

            }
            return false;
        }
        public MySqlDataAdapter QueryAdapter(string sql)
        {
            try
            {
                GetConnection();
                cmd = new MySqlCommand(sql, conn);
                // The adapter is not filled here. If creating it throws, the field keeps its
                // earlier value, or null, and that is returned.
                adapter = new MySqlDataAdapter(cmd);

            }
            catch (Exception oe)
            {

                MessageBox.Show(oe.Message);
            }

            return adapter;
        }

    }
    
}
