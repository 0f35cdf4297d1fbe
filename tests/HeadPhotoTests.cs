/*
 * Checks that all 100 head images the profile picker cycles through are compiled into the
 * program's WPF resources.
 */
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using Xunit;

namespace Chatting_Room.Tests
{
    public class HeadPhotoTests
    {
        // UserHeadPhoto_Click 依次显示 Head/1.bmp 到 Head/100.bmp, 取自程序自身的 WPF 资源
        [Fact]
        public void ProgramResourcesHoldEveryHeadImage()
        {
            HashSet<string> keys = new HashSet<string>();
            // WPF stores its compiled resources in the "<assembly>.g.resources" stream and
            // lowercases the key paths.
            using (ResourceReader resources = new ResourceReader(typeof(GlobalMethods).Assembly.GetManifestResourceStream("Chatting_Room.g.resources")))
            {
                foreach (DictionaryEntry entry in resources)
                {
                    keys.Add((string)entry.Key);
                }
            }
            for (int n = 1; n <= 100; n++)
            {
                // The prefix is lowercase "head/" because the stored keys are lowercased.
                Assert.Contains("head/" + n + ".bmp", keys);
            }
        }
    }
}
