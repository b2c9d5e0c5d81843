/*
 * Checks program start-up: LocalDriveInfo's Main is invoked by reflection and must leave the first
 * drive's name in its static field str, then the assembly is run under mono and must exit 0. The
 * Login scene must start with its account and password fields and the Loading object active.
 */
using System.Diagnostics;
using System.IO;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void LocalDriveInfoKeepsTheFirstDrive()
        {
            var assembly = System.Reflection.Assembly.Load("LocalDriveInfo");
            var program = assembly.GetType("LocalDriveInfo.Program");
            // Main is static and non-public, so it is invoked by reflection with an empty argument
            // array.
            program.GetMethod("Main", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, new object[] { new string[0] });
            Assert.Equal(DriveInfo.GetDrives()[0].Name, program.GetField("str").GetValue(null));
            var run = Process.Start(new ProcessStartInfo("mono", "\"" + assembly.Location + "\"") { UseShellExecute = false });
            run.WaitForExit();
            Assert.Equal(0, run.ExitCode);
        }

        [Fact]
        public void LoginSceneStartsWithItsFields()
        {
            using (new Workspace("Login"))
            {
                Assert.NotNull(LoginAccountUI.Instance);
                Assert.NotNull(Workspace.Find("Canvas/LoginAccountUI/LoginAccount/AccountInputField").GetComponent<InputField>());
                Assert.NotNull(Workspace.Find("Canvas/LoginAccountUI/LoginAccount/PasswordInputField").GetComponent<InputField>());
                Assert.True(Workspace.Find("Canvas/Loading").activeSelf);
            }
        }
    }
}
