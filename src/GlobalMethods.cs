/*
 * Checks whether a host is reachable with one ICMP ping. It returns true only for a Success reply;
 * any other status, or any exception thrown by Ping such as for an unresolvable name, gives false.
 */
using System;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Windows;

namespace Chatting_Room
{
    class GlobalMethods
    {

        public static bool IsPingSuccess(string IP)
        {
            try
            {
                using (Ping objPingSender = new Ping())
                {
                    if (objPingSender.Send(IP).Status == IPStatus.Success)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            catch (Exception)
            {
                return false;
            }
        }
    }
}
