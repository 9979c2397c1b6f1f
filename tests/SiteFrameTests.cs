/*
 * Covers login, security settings, service management, and the upgrade notices in the menus of the
 * admin site shared by the "site" collection. SetSecurity writes Security and Password directly
 * through config. Each test that turns security on resets it to "FALSE" with an empty password in
 * a finally, so other tests on the shared site start signed-out-free.
 */
using System;
using System.Collections.Generic;
using PVSConfigServiceLib;
using Xunit;

namespace BeyondTV.Tests
{
    [Collection("site")]
    public class SiteFrameTests
    {
        readonly Site _site;
        public SiteFrameTests(Site site) { _site = site; Environment.SetEnvironmentVariable("BTV_DATA", site.DataDir); }

        static void SetSecurity(string security, string password)
        {
            var config = new PVSConfigSingletonClass();
            config.SetProperty("Security", security);
            config.SetProperty("Password", password);
        }

        [Fact]
        public void LoginWithSecurityOffGoesHomeWhereShowSqueezeNeedsAnUpgrade()
        {
            var b = new Browser(_site);
            string html = b.Get("/Login.aspx");
            // With security off, Login sends the browser to lowercase default.aspx.
            Assert.EndsWith("/default.aspx", b.Url);
            Assert.Contains("Upgrade Beyond TV to enable ShowSqueeze.", html);
            // a return address on another site is not followed
            b.FollowRedirects = false;
            b.Get("/Login.aspx?ReturnUrl=" + Uri.EscapeDataString("http://www.example.com/"));
            Assert.EndsWith("/default.aspx", b.Location);
        }

        [Fact]
        public void LoginWithSecurityOnChecksThePassword()
        {
            SetSecurity("TRUE", "Secret1");
            try
            {
                var b = new Browser(_site);
                // Without a sign-in, the protected page ends up at the login page.
                b.Get("/Settings.aspx");
                Assert.Contains("/Login.aspx", b.Url);
                b.Post(new Dictionary<string, string> { { "PasswordText", "wrong" }, { "SubmitButton", "Login" } });
                Assert.Contains("Authentication failed.", b.Html);
                // "secret1" is accepted against the stored "Secret1", so the check ignores case.
                b.Post(new Dictionary<string, string> { { "PasswordText", "secret1" }, { "SubmitButton", "Login" } });
                // A successful login returns to the page first asked for.
                Assert.Contains("/Settings.aspx", b.Url);
                // A fresh Browser has no sign-in, so this login is a new one that carries the
                // outside ReturnUrl.
                b = new Browser(_site) { FollowRedirects = false };
                b.Get("/Login.aspx?ReturnUrl=" + Uri.EscapeDataString("http://www.example.com/"));
                b.Post(new Dictionary<string, string> { { "PasswordText", "secret1" }, { "SubmitButton", "Login" } });
                Assert.EndsWith("/default.aspx", b.Location);
            }
            finally { SetSecurity("FALSE", ""); }
        }

        [Fact]
        public void SetupSecurityTurnsSecurityOnWithAValidPassword()
        {
            try
            {
                var b = new Browser(_site).SignIn();
                b.Get("/SetupSecurity.aspx");
                // Choosing TRUE posts back, and the page then shows the new password fields.
                b.Post(new Dictionary<string, string> { { "SecurityBox", "TRUE" } }, "SecurityBox");
                Assert.Contains("NewPasswordText", b.Html);
                b.Post(new Dictionary<string, string> { { "NewPasswordText", "abcd1" }, { "ConfirmNewPasswordText", "abcd2" }, { "SubmitButton", "Save" } });
                Assert.Contains("do not match", b.Html);
                // A three-character password is refused; the minimum is 4.
                b.Post(new Dictionary<string, string> { { "NewPasswordText", "abc" }, { "ConfirmNewPasswordText", "abc" }, { "SubmitButton", "Save" } });
                Assert.Contains("at least 4", b.Html);
                b.Post(new Dictionary<string, string> { { "NewPasswordText", "abcd1" }, { "ConfirmNewPasswordText", "abcd1" }, { "SubmitButton", "Save" } });
                // Once security is on, the session is sent to the login page.
                Assert.Contains("/Login.aspx", b.Url);
                string security = null, password = null;
                new PVSConfigSingletonClass().GetProperty("Security", ref security);
                new PVSConfigSingletonClass().GetProperty("Password", ref password);
                Assert.Equal("TRUE", security);
                // The password is stored exactly as typed.
                Assert.Equal("abcd1", password);
            }
            finally { SetSecurity("FALSE", ""); }
        }

        [Fact]
        public void ChangePasswordNeedsTheCurrentOne()
        {
            SetSecurity("TRUE", "old1");
            try
            {
                var b = new Browser(_site);
                b.Get("/Login.aspx");
                b.Post(new Dictionary<string, string> { { "PasswordText", "old1" }, { "SubmitButton", "Login" } });
                b.Get("/SetupSecurity.aspx?mode=changepwd");
                var change = new Dictionary<string, string> { { "CurrentPasswordText", "bad" }, { "NewChangePasswordText", "new2" }, { "ConfirmChangeNewPasswordText", "new2" }, { "SubmitButton", "Save" } };
                b.Post(change);
                Assert.Contains("correctly typed in your current password", b.Html);
                // The same form is reposted with only the current password corrected.
                change["CurrentPasswordText"] = "old1";
                b.Post(change);
                Assert.Contains("Your settings have been saved.", b.Html);
                string password = null;
                new PVSConfigSingletonClass().GetProperty("Password", ref password);
                Assert.Equal("new2", password);
            }
            finally { SetSecurity("FALSE", ""); }
        }

        [Fact]
        public void AppManagementTerminatesAndRestartsTheService()
        {
            var b = new Browser(_site).SignIn();
            b.Get("/AppManagement.aspx");
            b.Post(new Dictionary<string, string> { { "ButtonTerminate", "Terminate Beyond TV" } });
            // After Terminate, the page reports the service as not running.
            Assert.Contains("is not currently running", b.Html);
            b.Get("/About.aspx");
            // While the service is stopped, other pages send the browser to AppManagement.aspx.
            Assert.EndsWith("/AppManagement.aspx", b.Url);
            b.Post(new Dictionary<string, string> { { "ButtonStartup", "Start Beyond TV" } });
            Assert.Contains("is running normally", b.Html);
            // After the restart, About loads again and shows the version.
            Assert.Contains("Version: 1.0.0", b.Get("/About.aspx"));
        }

        [Fact]
        public void SettingsMenusGreyTheUnlicensedEntries()
        {
            var b = new Browser(_site).SignIn();
            Assert.Contains("Upgrade Beyond TV to enable Ralnovia.Net Settings", b.Get("/Settings.aspx"));
            // Html still holds the Settings.aspx page fetched above, and the next line's Get
            // replaces it.
            Assert.Contains("Upgrade Beyond TV to enable ShowSqueeze.", b.Html);
            Assert.Contains("Upgrade Beyond TV to enable Timeshifting.", b.Get("/AdvancedSettings.aspx"));
            Assert.Contains("Upgrade Beyond TV to enable the Streaming Server.", b.Html);
        }
    }
}
