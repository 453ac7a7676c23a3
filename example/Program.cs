using System;
using System.Windows.Forms;
using Dialogs;
using miritia;
using SqlitePasswordRecovery;

namespace example
{
    // Does the mail tool's part: shows the login dialog and prints what it hands back, or, with
    // "about <title> <version> <support> <buy url> <serial>", shows the About box.
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            if (args.Length == 6 && args[0] == "about")
            {
                AboutForm about = new AboutForm();
                about.setMachine_id(args[5]);
                about.SetProduct(new Product { pd_title = args[1], pd_version = args[2], pd_support = args[3], pd_buyurl = args[4] });
                about.SetLicense(new Lisense());
                about.ShowDialog();
                return;
            }
            EWS_Office365Login login = new EWS_Office365Login();
            login.ShowDialog();
            Console.WriteLine("usertype: " + login.usertype);
            foreach (string mailbox in login.MailBoxList)
                Console.WriteLine("mailbox: " + mailbox);
            Console.WriteLine(login.connecting_thread ? "connected: " + login.exservices.Url : "not connected");
        }
    }
}
