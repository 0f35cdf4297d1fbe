/*
 * Process-wide static fields for the current user; ChattingWindow uses pUserName as the sender
 * name.
 */
namespace Chatting_Room
{
    class PublicClass
    {
        public static string pUserName;
        public static string pUserPassword;

        public static int pUserHeadID;
        public static int pUserRemberpwd;
        public static string pUserSign;//个性签名
    }
}
