using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using miritia;
using Xunit;

namespace Security.Tests
{
    // The login dialog as the mail tool shows it, against the EWS stand-in server that run.sh starts.
    public class LoginDialogTests
    {
        /// <summary>
        /// The dialog's saved settings live here, as _default_setting.ini plus one file per login
        /// type; Setting reads them back.
        /// </summary>
        private static readonly string Settings = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CYSANO");
        private static readonly string Server = "localhost:" + Environment.GetEnvironmentVariable("EWS_PORT");
        private static readonly string[] Mailboxes = { "alice@contoso.example", "bob@contoso.example", "carol@contoso.example" };

        /// <summary>
        /// xUnit builds a fresh instance for each test, so each one starts with no saved login or
        /// log setting.
        /// </summary>
        public LoginDialogTests()
        {
            if (Directory.Exists(Settings))
                Directory.Delete(Settings, true);
        }

        private static string Setting(string name)
        {
            string path = Path.Combine(Settings, name);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        /// <summary>
        /// Called again with new values, it overwrites every field, which lets the empty-field test
        /// try one gap at a time.
        /// </summary>
        private static void Exchange(EWS_Office365Login dialog, string server, string user, string password, bool admin)
        {
            Ui.Find<Button>(dialog, "radioButtonExchange").PerformClick();
            Ui.Find<TextBox>(dialog, "txt_server_name").Text = server;
            Ui.Find<TextBox>(dialog, "office365username").Text = user;
            Ui.Find<TextBox>(dialog, "txtoffice365password").Text = password;
            Ui.Find<CheckBox>(dialog, "checkBoxAdministrator").Checked = admin;
        }

        private static void Login(EWS_Office365Login dialog)
        {
            Ui.Find<Button>(dialog, "buttonConnect").PerformClick();
        }

        [Fact]
        public void OpeningRestoresTheSavedExchangeLoginAndCreatesTheLogFolder()
        {
            string saved = Path.Combine(Environment.GetEnvironmentVariable("LOCALAPPDATA"), "saved-logs");
            // ProtectSetting is private and static, so reflection reaches it to write the password
            // the way the dialog stores it; the dialog must turn it back into Bob-2024 when it
            // opens.
            string protectedPassword = (string)typeof(EWS_Office365Login).GetMethod("ProtectSetting", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { "Bob-2024" });
            Directory.CreateDirectory(Settings);
            // Each line is KEY:-value, except LOGINTYPE, which is written ": -"; these are the
            // same forms that the admin test finds in the files the dialog writes.
            File.WriteAllText(Path.Combine(Settings, "_default_setting.ini"), "LOGINTYPE: -EXCHANGE\r\nSTORELOG:-" + saved + "\r\n");
            File.WriteAllText(Path.Combine(Settings, "_exchange_setting.ini"), "VERSION:-Exchange2010_SP2\r\nEMAIL:-CONTOSO\\bob\r\nPASSWORD:-" + protectedPassword + "\r\nDOMAIN:-mail.contoso.example\r\n");
            EWS_Office365Login dialog = new EWS_Office365Login();
            // Once the dialog is built, SSL 3.0 must not be among the process-wide security
            // protocols.
            Assert.False(ServicePointManager.SecurityProtocol.HasFlag(SecurityProtocolType.Ssl3));

            Ui.ShowDialog(dialog, _ =>
            {
                Assert.Equal("exchange", Ui.Field<string>(dialog, "system_login_type"));
                Assert.Equal("CONTOSO\\bob", Ui.Find<TextBox>(dialog, "office365username").Text);
                Assert.Equal("Bob-2024", Ui.Find<TextBox>(dialog, "txtoffice365password").Text);
                Assert.Equal("mail.contoso.example", Ui.Find<TextBox>(dialog, "txt_server_name").Text);
                Assert.Equal("Exchange2010_SP2", Ui.Find<ComboBox>(dialog, "comboBoxExchangeVersion").Text);
                Assert.Equal(saved, Ui.Find<TextBox>(dialog, "textBoxLog").Text);
            });

            Assert.NotEqual("Bob-2024", protectedPassword);
            // The dialog creates IXRENIX under LOCALAPPDATA and the saved log folder, neither of
            // which the test makes itself.
            Assert.True(Directory.Exists(Path.Combine(Environment.GetEnvironmentVariable("LOCALAPPDATA"), "IXRENIX")));
            Assert.True(Directory.Exists(saved));
        }

        [Fact]
        public void ExchangeAdminLoginListsEveryMailboxOnceAndIsRestoredNextTime()
        {
            EWS_Office365Login dialog = new EWS_Office365Login();

            Ui.Result shown = Ui.ShowDialog(dialog, _ =>
            {
                Exchange(dialog, Server, "alice@contoso.example", "Alice-2024", true);
                // The chosen version is saved with the login and comes back selected in the second
                // dialog.
                Ui.Find<ComboBox>(dialog, "comboBoxExchangeVersion").SelectedItem = "Exchange2010";
                Login(dialog);
            });

            Assert.True(shown.Closed);
            Assert.Empty(shown.Messages);
            Assert.True(dialog.connecting_thread);
            Assert.Equal("Administrator", dialog.usertype);
            // Assert.Equal on sequences checks order and count as well, so a mailbox listed twice
            // fails here.
            Assert.Equal(Mailboxes, dialog.MailBoxList);
            Assert.Equal(new Uri("https://" + Server + "/EWS/Exchange.asmx"), dialog.exservices.Url);
            // The login thread saves the settings after it has said that it is connected.
            Ui.Until(() => (Setting("_exchange_setting.ini") ?? "").Contains("DOMAIN:-"));
            Assert.Contains("LOGINTYPE: -EXCHANGE", Setting("_default_setting.ini"));
            Assert.Contains("EMAIL:-alice@contoso.example", Setting("_exchange_setting.ini"));
            Assert.Contains("PASSWORD:-", Setting("_exchange_setting.ini"));
            // The saved password is not kept in plain text, yet the next dialog shows it in the
            // clear.
            Assert.DoesNotContain("Alice-2024", Setting("_exchange_setting.ini"));

            EWS_Office365Login again = new EWS_Office365Login();
            Ui.ShowDialog(again, _ =>
            {
                Assert.Equal("alice@contoso.example", Ui.Find<TextBox>(again, "office365username").Text);
                Assert.Equal("Alice-2024", Ui.Find<TextBox>(again, "txtoffice365password").Text);
                Assert.Equal(Server, Ui.Find<TextBox>(again, "txt_server_name").Text);
                Assert.Equal("Exchange2010", Ui.Find<ComboBox>(again, "comboBoxExchangeVersion").Text);
            });
        }

        [Theory]
        [InlineData("EWS_PORT", "CONTOSO\\bob", "Bob-2024", false, "bob")]
        // "I am Admin" where the directory holds the user's own mailbox alone.
        [InlineData("EWS_ONE_MAILBOX_PORT", "dave@contoso.example", "Dave-2024", true, "dave@contoso.example")]
        public void ExchangeUserLoginListsTheUsersOwnMailboxOnce(string port, string user, string password, bool admin, string mailbox)
        {
            EWS_Office365Login dialog = new EWS_Office365Login();

            Ui.Result shown = Ui.ShowDialog(dialog, _ =>
            {
                Exchange(dialog, "localhost:" + Environment.GetEnvironmentVariable(port), user, password, admin);
                // Enter in the password box logs in as "Login Now" does.
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(Ui.Find<TextBox>(dialog, "txtoffice365password"), new object[] { new KeyEventArgs(Keys.Return) });
            });

            Assert.True(shown.Closed);
            Assert.True(dialog.connecting_thread);
            Assert.Equal("User", dialog.usertype);
            Assert.Equal(new List<string> { mailbox }, dialog.MailBoxList);
        }

        [Fact]
        public void Office365PasswordLoginReachesTheFixedAddressThroughTheProxySetting()
        {
            EWS_Office365Login dialog = new EWS_Office365Login();

            Ui.Result shown = Ui.ShowDialog(dialog, _ =>
            {
                Ui.Find<Button>(dialog, "radioButtonBasic").PerformClick();
                Ui.Find<TextBox>(dialog, "office365username").Text = "carol@contoso.example";
                Ui.Find<TextBox>(dialog, "txtoffice365password").Text = "Carol-2024";
                Login(dialog);
            });

            Assert.True(shown.Closed);
            Assert.True(dialog.connecting_thread);
            Assert.Equal("Administrator", dialog.usertype);
            // This list is compared after sorting, so only its members and count are fixed, not
            // its order.
            Assert.Equal(Mailboxes, dialog.MailBoxList.OrderBy(mailbox => mailbox));
            // The server box is never filled: the Office 365 login always goes to this address.
            Assert.Equal(new Uri("https://outlook.office365.com/EWS/Exchange.asmx"), dialog.exservices.Url);
            Ui.Until(() => (Setting("_office_setting.ini") ?? "").Contains("PASSWORD:-"));
            Assert.Contains("LOGINTYPE: -O365", Setting("_default_setting.ini"));
            Assert.Contains("EMAIL:-carol@contoso.example", Setting("_office_setting.ini"));
            Assert.DoesNotContain("Carol-2024", Setting("_office_setting.ini"));
        }

        [Fact]
        public void EmptyFieldsAndAnInvalidEmailAreRefusedBeforeAnythingIsSent()
        {
            EWS_Office365Login dialog = new EWS_Office365Login();

            Ui.Result shown = Ui.ShowDialog(dialog, _ =>
            {
                // Each Login here leaves out one field (server, user name, then password), and
                // each refusal adds one message.
                Exchange(dialog, "", "bob", "Bob-2024", false);
                Login(dialog);
                Exchange(dialog, Server, "", "Bob-2024", false);
                Login(dialog);
                Exchange(dialog, Server, "bob", "", false);
                Login(dialog);
                Ui.Find<Button>(dialog, "radioButtonBasic").PerformClick();
                Ui.Find<TextBox>(dialog, "office365username").Text = "carol at contoso";
                Ui.Find<TextBox>(dialog, "txtoffice365password").Text = "Carol-2024";
                Login(dialog);
                Assert.Null(dialog.exservices);
            });

            // The texts must match the dialog's strings exactly, spaces included, and come in the
            // order tried.
            Assert.Equal(new[] { "Enter the IP address or  domain name.", "Enter username", "Enter password", "Enter a valid Office 365 Email-address." }, shown.Messages);
            Assert.False(dialog.connecting_thread);
        }

        [Theory]
        [InlineData("EWS_PORT", "Alice-wrong", "(401) Unauthorized")]
        [InlineData("EWS_UNTRUSTED_PORT", "Alice-2024", "TrustFailure")]
        public void AFailedLoginSaysSoAndSavesNothing(string port, string password, string reason)
        {
            EWS_Office365Login dialog = new EWS_Office365Login();

            Ui.Result shown = Ui.ShowDialog(dialog, result =>
            {
                // The first row fails at the server's Basic check; the second fails at TLS,
                // because that port's certificate is not trusted.
                Exchange(dialog, "localhost:" + Environment.GetEnvironmentVariable(port), "alice", password, true);
                Login(dialog);
                // The failure is reported later, so the test waits for the single message before
                // it reads the status label.
                Ui.Until(() => result.Messages.Count == 1);
                Assert.StartsWith("Unable to connect to Server.", Ui.Find<Label>(dialog, "prstatus").Text);
            });

            Assert.False(dialog.connecting_thread);
            Assert.Contains(reason, dialog.errormessage);
            // No settings file exists after a failed login, because the constructor removed the
            // folder beforehand.
            Assert.Null(Setting("_default_setting.ini"));
            Assert.Null(Setting("_exchange_setting.ini"));
        }

        [Fact]
        public void LogFolderButtonsChangeOpenAndCleanTheFolder()
        {
            string picked = Path.Combine(Environment.GetEnvironmentVariable("LOCALAPPDATA"), "picked");
            // Changing the location appends IXRENIX to the picked folder.
            string logs = Path.Combine(picked, "IXRENIX");
            Directory.CreateDirectory(picked);
            EWS_Office365Login dialog = new EWS_Office365Login();

            Ui.Result shown = Ui.ShowDialog(dialog, result =>
            {
                // FolderToPick is set before the click, so the folder choice that Change asks for
                // is answered with this folder.
                result.FolderToPick = picked;
                Ui.Find<Button>(dialog, "buttonChangeLocation").PerformClick();
                Assert.Equal(logs, dialog.LocalSourceStore);
                Assert.Equal(logs, Ui.Find<TextBox>(dialog, "textBoxLog").Text);
                Assert.True(Directory.Exists(logs));

                File.WriteAllText(Path.Combine(logs, "run.log"), "log");
                Directory.CreateDirectory(Path.Combine(logs, "old", "older"));
                File.WriteAllText(Path.Combine(logs, "old", "older", "run.log"), "log");
                // Cleaning removes the files and nested folders but keeps the log folder itself;
                // otherwise GetFileSystemEntries below would throw.
                Ui.Find<Button>(dialog, "button2").PerformClick();
                Assert.Empty(Directory.GetFileSystemEntries(logs));

                // "Open" hands nothing on when the folder is gone. (Debian's Mono 6.8 never reaches
                // xdg-open from Process.Start, so an existing folder can't be opened here.)
                Directory.Delete(logs);
                Ui.Find<Button>(dialog, "button1").PerformClick();
            });

            // Only the clean step shows a message; opening the removed folder shows none.
            Assert.Equal(new[] { "Log File clean process has been complete" }, shown.Messages);
        }

        [Fact]
        public void CancelClosesTheDialogWithNoConnection()
        {
            EWS_Office365Login dialog = new EWS_Office365Login();

            Ui.Result shown = Ui.ShowDialog(dialog, _ => Ui.Find<Button>(dialog, "buttonDisconnect").PerformClick());

            Assert.True(shown.Closed);
            Assert.False(dialog.connecting_thread);
            Assert.Null(dialog.exservices);
            // MailBoxList is empty, not null, when no login has happened.
            Assert.Empty(dialog.MailBoxList);
        }
    }
}
