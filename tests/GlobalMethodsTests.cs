/*
 * Checks the program's config file and network settings that the login window relies on. It checks
 * that the configured server answers a ping and an unknown host does not. It also checks that
 * every key Login writes is present and that the update-notice flag is "0".
 */
using System.Configuration;
using Xunit;

namespace Chatting_Room.Tests
{
    public class GlobalMethodsTests
    {
        // 登录窗口的服务器状态: ServerUpdate 取 ServerAddress 交给 IsPingSuccess
        [Fact]
        public void PingReachesConfiguredServerAndFailsForUnknownHost()
        {
            Configuration cfa = ConfigurationManager.OpenExeConfiguration(typeof(GlobalMethods).Assembly.Location);
            // This assert needs a network path to the configured server.
            Assert.True(GlobalMethods.IsPingSuccess(cfa.AppSettings.Settings["ServerAddress"].Value));
            // The reserved .invalid top-level domain never resolves, so this ping fails.
            Assert.False(GlobalMethods.IsPingSuccess("no-such-host.invalid"));
        }

        // Login 写入 IsRemPassword、LastPassword、LastUser, 键缺失时抛出异常; 版本号下的更新说明只在 isreadupdate 为 "0" 时显示
        [Fact]
        public void ConfigHoldsTheKeysThatLoginWrites()
        {
            Configuration cfa = ConfigurationManager.OpenExeConfiguration(typeof(GlobalMethods).Assembly.Location);
            foreach (string key in new[] { "LastUser", "IsRemPassword", "LastPassword" })
            {
                Assert.NotNull(cfa.AppSettings.Settings[key]);
            }
            // The value must be exactly "0"; any other value fails the test.
            Assert.Equal("0", cfa.AppSettings.Settings["isreadupdate"].Value);
        }
    }
}
