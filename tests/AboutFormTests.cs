/*
 * Checks that the About box shows the product fields it is given, the serial passed to
 * setMachine_id and the company name in its title and labels, and that clicking OK closes it. The
 * setters run before the dialog is shown, and the checks run inside the callback given to
 * Ui.ShowDialog.
 */
using System.Windows.Forms;
using Dialogs;
using SqlitePasswordRecovery;
using Xunit;

namespace Security.Tests
{
    public class AboutFormTests
    {
        [Fact]
        public void ShowsTheProductDataTheSerialAndTheCompany()
        {
            AboutForm about = new AboutForm();
            about.setMachine_id("SERIAL-0042");
            about.SetProduct(new Product { pd_title = "Mail Tool", pd_version = "7.1", pd_support = "help@mail.example", pd_buyurl = "https://shop.mail.example" });
            about.SetLicense(new Lisense());
            Ui.Result shown = Ui.ShowDialog(about, _ =>
            {
                Assert.Equal("Mail Tool", about.Text);
                Assert.Equal("Mail Tool", Ui.Find<Label>(about, "Product").Text);
                Assert.Equal("7.1", Ui.Find<Label>(about, "Label_Version").Text);
                Assert.Equal("SERIAL-0042", Ui.Find<Label>(about, "Label_Serial").Text);
                Assert.Equal("help@mail.example", Ui.Find<Label>(about, "label14").Text);
                Assert.Equal("https://shop.mail.example", Ui.Find<Label>(about, "label1").Text);
                // The company name is in none of the data handed in, so it comes from the form
                // itself.
                Assert.Equal("Vendor Software LTD", Ui.Find<Label>(about, "Label_Company").Text);
                Assert.Contains("Vendor Software LTD", Ui.Find<Label>(about, "Label_Copyright").Text);
                Ui.Find<Button>(about, "OK_btn").PerformClick();
            });
            Assert.True(shown.Closed);
        }
    }
}
