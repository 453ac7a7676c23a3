/*
 * Shows a Windows Forms login dialog that connects an EWS ExchangeService to Office 365 or to an
 * on-premises Exchange server in one of three ways: a token-based sign-in (the MFA tab), a
 * username and password against Office 365, or a username and password against a named server with
 * a chosen schema version. Each tab handler fills the inputs from its own settings file, and
 * buttonConnect_Click dispatches on system_login_type either to LoginByAzureAuthentication or to
 * LogintoServer. LogintoServer runs ConnectOffice365 on a worker thread and polls the shared
 * connecting_thread and errormessage fields. On success the dialog keeps the service in
 * exservices, fills MailBoxList and usertype, writes the login type, log folder and credentials to
 * settings files, and closes itself. The Load handler must run before any tab handler reads
 * settings, because it turns the bare setting file names into full paths.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Runtime.CompilerServices;
using System.Net.Security;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Net.Http;
using System.Net.Mail;
using System.Threading;
using System.Xml.Linq;
namespace miritia
{
  /// <summary>
  /// Callers read exservices, MailBoxList, usertype and username once the dialog has closed;
  /// connecting_thread is true only after a successful folder probe.
  /// </summary>
  public class EWS_Office365Login : Form
  {
    private bool cancel_process;
    private bool stop_login;
    private IContainer components;
    private Label prstatus;
    private ProgressBar progressBar1;
    private Button buttonDisconnect;
    private TextBox txtoffice365password;
    private Button buttonConnect;
    private Label label2;
    private TextBox office365username;
    private Label label6;
    private TextBox txt_server_name;
    private Label label4;
    private GroupBox groupBox1;
    private CheckBox checkBoxAdministrator;
    private ComboBox comboBoxExchangeVersion;
    private Label label1;
    /// <summary>
    /// If this is non-empty when the form loads, it replaces the window caption.
    /// </summary>
    public string box_title { get; set; }


    /// <summary>
    /// Set to "source" when it is still null at the moment the token interface is first created,
    /// and passed on to that interface on every token login.
    /// </summary>
    public string accout_type { get; set; }

    /// <summary>
    /// Replaced on every connect attempt; after a success it holds the authenticated service with a
    /// 900000 ms (15 minute) timeout.
    /// </summary>
    public ExchangeService exservices { get; set; }

    /// <summary>
    /// Created on first token login if the caller did not supply one; it receives the client id,
    /// tenant id, tenant type, token interface and service.
    /// </summary>
    public AccessParameters _access_paramiter { get; set; }

    public Office365LoginInterface _office365_interface { get; set; }

    /// <summary>
    /// Chooses the fixed Office 365 endpoint over the user-entered server host inside
    /// ConnectOffice365.
    /// </summary>
    public bool isOffice365 { get; set; }

    /// <summary>
    /// Written by the worker thread and the token flow; any non-empty value ends the polling loop
    /// in LogintoServer, and its text appears in the status label on failure.
    /// </summary>
    public string errormessage { get; set; }

    /// <summary>
    /// Output list of mailbox addresses, kept free of exact duplicates by CheckMailbox.
    /// </summary>
    public List<string> MailBoxList { get; set; }

    /// <summary>
    /// Success flag shared between the worker thread and the UI thread; it is cleared at the start
    /// of every attempt and set only after FindFolders succeeds.
    /// </summary>
    public bool connecting_thread { get; set; }

    public string SERVER { get; set; }

    /// <summary>
    /// Becomes "Administrator" when the admin box is ticked and the directory lookup adds other
    /// addresses, otherwise "User".
    /// </summary>
    public string usertype { get; set; }

    public string username { get; set; }

    public string password { get; set; }

    public string exchange_version { get; set; }

    /// <summary>
    /// Host or IP address placed into the on-premises EWS endpoint address.
    /// </summary>
    public string domain_name { get; set; }


    /// <summary>
    /// Log folder; it defaults to the product code folder under %LOCALAPPDATA%, may be overridden
    /// from the default settings file, and is recreated if missing at the end of Load.
    /// </summary>
    public string LocalSourceStore { get; set; }


    /// <summary>
    /// Folder name appended to the chosen log location; a fixed default is used when it is empty.
    /// </summary>
    public string productCode { get; set; }

    
    public string _language { get; set; }

    private string pd_title = "Office 365 or Exchange Server Login";


    /// <summary>
    /// Copied into the token interface, the access parameters and the MSAL client options on each
    /// token login.
    /// </summary>
    public string enterprise_tenant_id = "YOUR_TENANT_ID";
    public string enterprise_client_id = "YOUR_CLIENT_ID";
    private CheckBox checkBoxClearCache;
    private StatusStrip statusStrip1;
    /// <summary>
    /// Selects the branch in buttonConnect_Click: "MFA", "office365" or "exchange"; any other value
    /// takes the token login path.
    /// </summary>
    private string system_login_type = "MFA";
    /// <summary>
    /// Login type read from the default settings file: "O365" opens the basic tab, "EXCHANGE" opens
    /// the Exchange tab, and any other value opens the MFA tab.
    /// </summary>
    private string loginType = "O365";
    /// <summary>
    /// Combo box text that ConnectOffice365 maps to an ExchangeVersion; an unknown value falls back
    /// to the ExchangeService default constructor.
    /// </summary>
    private string EX_VERSION = "Exchange2013";
    private string textClient_id = "";
    private string textTenant_id = "";
    private string textGlobalAdminUser = "";
    private string textGlobalAdminPassword = "";
    private Panel panel1;
    private Panel panel4;
    private Button radioButtonExchange;
    private Button radioButtonBasic;
    private Panel panel3;
    private Label labelTop;
    private Label labelMessage;
    private Panel panelLeftBar;
    private Button radioButtonMFA;
    private string[] ewsScopesAzure = new string[2]
    {
      "https://outlook.office365.com/EWS.AccessAsUser.All",
      "user.read"
    };
    /// <summary>
    /// Bare file names until Load joins them to the settings folder under the roaming application
    /// data directory.
    /// </summary>
    private string _office365_settingPath = "_office_setting.ini";
    private string _azure_settingPath = "_azure_setting.ini";
    private string _exchange_settingPath = "_exchange_setting.ini";
    private string _default_settingPath = "_default_setting.ini";
    private string azure_email = "";
    private string o365_email = "";
    private HttpClient _httpClient = new HttpClient();
    private string _oAuthHeader = "";
    private string _pfXAnchorMailbox = "";
    private string _internalRpcClientServer = "";
    private string _pfXAnchorMailboxContent = "";
    private string _pfXPublicFolderMailbox = "";
    private TextBox textBoxLog;
    private Panel panel2;
    private Label label3;
    private Button button2;
    private Button buttonChangeLocation;
    private Button button1;
    private Panel panel5;
    private Panel panel6;
    private Label label5;
    private ExtendedPropertyDefinition PR_REPLICA_LIST = new ExtendedPropertyDefinition(26264, MapiPropertyType.Binary);
    /// <summary>
    /// Colours for the selected and unselected login tab buttons used by ColorChangeSelectedTab.
    /// </summary>
    private Color ActiveColor = Color.FromArgb(0, 112, 186);
    private Color LeaveColor = Color.FromArgb(166, 206, 245);







    /// <summary>
    /// Builds the controls first so that later handlers can touch them; any failure while setting
    /// up TLS or the certificate callback is ignored.
    /// </summary>
    public EWS_Office365Login()
    {
      this.InitializeComponent();
      try
      {
        // Sets the process-wide protocol choice to TLS 1.0, 1.1 or 1.2 for every
        // ServicePointManager connection, not only this form's.
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        this.Run();
      }
      catch {}
    }

    /// <summary>
    /// Adds the handler to the static ServicePointManager callback, so it affects every HTTPS
    /// request in the process; each new form adds it again.
    /// </summary>
    public void Run() => ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(EWS_Office365Login.ValidateServerCertificate);

    /// <summary>
    /// Accepts a server certificate only when the framework reports no policy errors, which keeps
    /// default chain and name checks in force.
    /// </summary>
    public static bool ValidateServerCertificate(
      object sender,
      X509Certificate certificate,
      X509Chain chain,
      SslPolicyErrors sslPolicyErrors)
    {
      return sslPolicyErrors == SslPolicyErrors.None;
    }

    /// <summary>
    /// Encrypts with Windows DPAPI scoped to the current user, so only the same Windows account can
    /// decrypt it; null is stored as an empty string, then Base64-encoded for the text file.
    /// </summary>
    private static string ProtectSetting(string value)
    {
      byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(value ?? ""), null, DataProtectionScope.CurrentUser);
      return Convert.ToBase64String(data);
    }

    /// <summary>
    /// Reverses ProtectSetting. If the text is not valid Base64 or cannot be decrypted for this
    /// user, the stored text is returned unchanged instead of throwing.
    /// </summary>
    private static string UnprotectSetting(string value)
    {
      try
      {
        byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser);
        return Encoding.UTF8.GetString(data);
      }
      catch
      {
        return value;
      }
    }

    /// <summary>
    /// Appends each backslash-separated segment and skips empty ones, so for example "C:\Data" plus
    /// "a\\b" yields "C:\Data\a\b".
    /// </summary>
    private static string PathCombine(string sourcePath, string AppendPath)
    {
      string path = sourcePath;
      foreach (string part in AppendPath.Split('\\'))
      {
        if (!string.IsNullOrEmpty(part))
          path = Path.Combine(path, part);
      }
      return path;
    }

    /// <summary>
    /// Lets the user pick a parent folder; the log store becomes that folder plus the product code
    /// subfolder, and it is created if missing.
    /// </summary>
    private void buttonChangeLocation_Click(object sender, EventArgs e)
    {
      if (string.IsNullOrEmpty(this.productCode))
        this.productCode = "IXRENIX";
      FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
      if (folderBrowserDialog.ShowDialog() != DialogResult.OK)
        return;
      string selectedPath = folderBrowserDialog.SelectedPath;
      if (selectedPath == "")
        return;
      // Assigns the combined path to both the local variable and LocalSourceStore, so the
      // existence check and the textbox use the final folder.
      this.LocalSourceStore = selectedPath = EWS_Office365Login.PathCombine(selectedPath, this.productCode);
      if (!Directory.Exists(selectedPath))
        Directory.CreateDirectory(selectedPath);
      this.textBoxLog.Text = this.LocalSourceStore;
    }

    /// <summary>
    /// Loads the window icon from a file next to the executable if one exists; errors leave the
    /// designer icon in place.
    /// </summary>
    private void ChangeIconStatus(string statusText)
    {
      try
      {
        string path = EWS_Office365Login.PathCombine(Application.StartupPath, statusText);
        if (!File.Exists(path))
          return;
        this.Icon = Icon.ExtractAssociatedIcon(path);
      }
      catch {}
    }

    /// <summary>
    /// Sets up defaults, builds the version list, resolves the settings paths and then restores the
    /// last login tab from the default settings file.
    /// </summary>
    private void EWS_Office365Login_Load(object sender, EventArgs e)
    {
      this.ChangeIconStatus("logo.ico");
      if (string.IsNullOrEmpty(this.LocalSourceStore))
      {
        string sourcePath = Environment.ExpandEnvironmentVariables("%LOCALAPPDATA%");
        if (string.IsNullOrEmpty(this.productCode))
          this.productCode = "IXRENIX";
        this.LocalSourceStore = EWS_Office365Login.PathCombine(sourcePath, this.productCode);
        if (!Directory.Exists(this.LocalSourceStore))
          Directory.CreateDirectory(this.LocalSourceStore);
        this.textBoxLog.Text = this.LocalSourceStore;
      }
      this.EX_VERSION = this.comboBoxExchangeVersion.Text;
      if (!string.IsNullOrEmpty(this.box_title))
        this.Text = this.box_title;
      this.comboBoxExchangeVersion.Items.Add("Exchange2013");
      this.comboBoxExchangeVersion.Items.Add("Exchange2010");
      this.comboBoxExchangeVersion.Items.Add("Exchange2010_SP2");
      this.comboBoxExchangeVersion.Items.Add("Exchange2007_SP1");
      this.comboBoxExchangeVersion.Items.Add("Exchange2013_SP1");
      // Selects Exchange2013_SP1 by its index; EX_VERSION is set to match because SelectedIndex
      // here does not update that field.
      this.comboBoxExchangeVersion.SelectedIndex = this.comboBoxExchangeVersion.FindString("Exchange2013_SP1");
      this.EX_VERSION = "Exchange2013_SP1";
      this.MailBoxList = new List<string>();
      try
      {
        // All settings files live in one fixed subfolder of the roaming application data
        // directory, which is created here if it is missing.
        string settingFolder = EWS_Office365Login.PathCombine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CYSANO");
        if (!Directory.Exists(settingFolder))
          Directory.CreateDirectory(settingFolder);
        this._office365_settingPath = EWS_Office365Login.PathCombine(settingFolder, this._office365_settingPath);
        this._exchange_settingPath = EWS_Office365Login.PathCombine(settingFolder, this._exchange_settingPath);
        this._azure_settingPath = EWS_Office365Login.PathCombine(settingFolder, this._azure_settingPath);
        this._default_settingPath = EWS_Office365Login.PathCombine(settingFolder, this._default_settingPath);
        if (File.Exists(this._default_settingPath))
        {
          // Each line is "KEY:-value"; the LOGINTYPE prefix removed here includes a space, so a
          // line written as "LOGINTYPE:-MFA" keeps its full text and falls through to the MFA tab.
          foreach (string readAllLine in File.ReadAllLines(this._default_settingPath))
          {
            if (!string.IsNullOrEmpty(readAllLine))
            {
              if (readAllLine.Contains("LOGINTYPE"))
              {
                this.loginType = readAllLine;
                this.loginType = this.loginType.Replace("LOGINTYPE: -", "").Trim();
              }
              if (readAllLine.Contains("STORELOG"))
              {
                this.LocalSourceStore = readAllLine.Replace("STORELOG:-", "").Trim();
                this.textBoxLog.Text = this.LocalSourceStore;
              }
              // Runs after every non-empty line, so the tab chosen last reflects the login type
              // read so far; each tab handler reads its own settings file and fills the inputs.
              if (this.loginType == "O365")
                this.radioButtonBasic_Click(null, null);
              else if (this.loginType == "EXCHANGE")
                this.radioButtonExchange_Click(null, null);
              else
                this.radioButtonMFA_Click(null, null);
            }
          }
        }
      }
      catch {}
      // Runs even if reading the settings failed, so the log folder exists before any login writes
      // there.
      if (!Directory.Exists(this.LocalSourceStore))
        Directory.CreateDirectory(this.LocalSourceStore);
    }

    private bool IsValidEmail(string email)
    {
      try
      {
        MailAddress mailAddress = new MailAddress(email);
        return mailAddress.Address == email;
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Starts ConnectOffice365 on a new thread and keeps the UI responsive by pumping messages
    /// every 100 ms until the worker sets connecting_thread or errormessage.
    /// </summary>
    private void LogintoServer()
    {
      this.connecting_thread = false;
      this.errormessage = "";
      this.buttonConnect.Enabled = false;
      new Thread(new ThreadStart(this.ConnectOffice365)).Start();
      // The loop ends only on success or on a non-empty error, so ConnectOffice365 must set one of
      // the two on every exit path.
      while (!this.connecting_thread)
      {
        Application.DoEvents();
        Thread.Sleep(100);
        if (!string.IsNullOrEmpty(this.errormessage))
          break;
      }
      this.buttonConnect.Enabled = true;
    }

    /// <summary>
    /// Worker-thread body for the two password logins; every failure sets errormessage, clears
    /// connecting_thread and shows the message from this thread.
    /// </summary>
    private void ConnectOffice365()
    {
      this.connecting_thread = false;
      try
      {
        if (this.isOffice365)
        {
          this.exservices = new ExchangeService();
          this.exservices.Credentials = new WebCredentials(this.username, this.password);
          this.exservices.Url = new Uri("https://outlook.office365.com/EWS/Exchange.asmx");
          try
          {
            // Listing folders under the message root serves as the credential check; a FolderView
            // of int.MaxValue asks for all of them in one page.
            this.exservices.FindFolders(WellKnownFolderName.MsgFolderRoot, new FolderView(int.MaxValue));
            this.connecting_thread = true;
            // Set after the probe, so the probe itself runs with the service's default timeout.
            this.exservices.Timeout = 900000;
            try
            {
              // Settings are written only after the probe succeeds, and write errors are ignored
              // so that a good login is not turned into a failure.
              string defaultSetting = "LOGINTYPE: -O365" + Environment.NewLine + "STORELOG:-" + this.LocalSourceStore + Environment.NewLine;
              File.WriteAllText(this._default_settingPath, defaultSetting);
              string office365Setting = "EMAIL:-" + this.username + Environment.NewLine + "PASSWORD:-" + EWS_Office365Login.ProtectSetting(this.password) + Environment.NewLine;
              File.WriteAllText(this._office365_settingPath, office365Setting);
            }
            catch {}
          }
          catch (Exception ex)
          {
            this.errormessage = ex.Message;
            this.connecting_thread = false;
            MessageBox.Show(ex.Message);
          }
        }
        else
        {
          // Maps the combo box text to the matching EWS schema version; any other text gets the
          // library's default version.
          if (this.EX_VERSION == "Exchange2013")
            this.exservices = new ExchangeService(ExchangeVersion.Exchange2013);
          else if (this.EX_VERSION == "Exchange2010")
            this.exservices = new ExchangeService(ExchangeVersion.Exchange2010);
          else if (this.EX_VERSION == "Exchange2010_SP2")
            this.exservices = new ExchangeService(ExchangeVersion.Exchange2010_SP2);
          else if (this.EX_VERSION == "Exchange2007_SP1")
            this.exservices = new ExchangeService(ExchangeVersion.Exchange2007_SP1);
          else if (this.EX_VERSION == "Exchange2013_SP1")
            this.exservices = new ExchangeService(ExchangeVersion.Exchange2013_SP1);
          else
            this.exservices = new ExchangeService();
          this.exservices.UseDefaultCredentials = false;
          this.exservices.Credentials = new WebCredentials(this.username, this.password);
          // Builds the endpoint as https plus the entered host plus the standard EWS path, so the
          // server field must hold a bare host or IP without a scheme.
          this.exservices.Url = new Uri("https://" + this.domain_name + "/EWS/Exchange.asmx");
          try
          {
            this.exservices.FindFolders(WellKnownFolderName.MsgFolderRoot, new FolderView(int.MaxValue));
            this.connecting_thread = true;
            this.exservices.Timeout = 900000;
            try
            {
              string defaultSetting = "LOGINTYPE: -EXCHANGE" + Environment.NewLine + "STORELOG:-" + this.LocalSourceStore + Environment.NewLine;
              File.WriteAllText(this._default_settingPath, defaultSetting);
              string exchangeSetting = "VERSION:-" + this.EX_VERSION + Environment.NewLine + "EMAIL:-" + this.username + Environment.NewLine + "PASSWORD:-" + EWS_Office365Login.ProtectSetting(this.password) + Environment.NewLine + "DOMAIN:-" + this.domain_name + Environment.NewLine;
              File.WriteAllText(this._exchange_settingPath, exchangeSetting);
            }
            catch {}
          }
          catch (Exception ex)
          {
            this.errormessage = ex.Message;
            this.connecting_thread = false;
            MessageBox.Show(ex.Message);
          }
        }
      }
      catch (Exception ex)
      {
        this.errormessage = ex.Message;
        this.connecting_thread = false;
        MessageBox.Show(ex.Message);
      }
    }

    private List<string> ListMailboxes(ExchangeService service)
    {
      try
      {
        PropertySet propertySet = new PropertySet(BasePropertySet.FirstClassProperties);
        foreach (NameResolution nameResolution in service.ResolveName("SMTP:", ResolveNameSearchLocation.DirectoryOnly, true, propertySet))
        {
          if (nameResolution.Contact.Alias != null)
            this.CheckMailbox(nameResolution.Mailbox.Address);
        }
      }
      catch (Exception ex)
      {
        this.errormessage = ex.Message;
      }
      return this.MailBoxList;
    }

    /// <summary>
    /// Adds directory entries to MailBoxList through CheckMailbox and returns that same list;
    /// errors are kept in errormessage and whatever was collected is still returned.
    /// </summary>
    private List<string> RetrieveExchangeMailBoxList(bool office365)
    {
      this.errormessage = "";
      try
      {
        PropertySet propertySet = new PropertySet(BasePropertySet.FirstClassProperties);
        // Resolves the prefix against the directory only and asks for contact data so that
        // Contact.Alias can be checked.
        foreach (NameResolution nameResolution in this.exservices.ResolveName("SMTP:", ResolveNameSearchLocation.DirectoryOnly, true, propertySet))
        {
          // Only entries with an alias are added, using the mailbox SMTP address.
          if (nameResolution.Contact.Alias != null)
            this.CheckMailbox(nameResolution.Mailbox.Address);
        }
      }
      catch (Exception ex)
      {
        this.errormessage = ex.Message;
      }
      return this.MailBoxList;
    }

    private void CheckMailbox(string mailbox)
    {
      bool listed = false;
      foreach (string listedMailbox in this.MailBoxList)
      {
        if (listedMailbox == mailbox)
        {
          listed = true;
          break;
        }
      }
      if (listed)
        return;
      this.MailBoxList.Add(mailbox);
    }

    private void Security()
    {
      ServicePointManager.ServerCertificateValidationCallback = (RemoteCertificateValidationCallback) ((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);
    }

    /// <summary>
    /// Reads the selected tab and runs the matching login; the two password branches check their
    /// inputs first and stop at the first missing or invalid field.
    /// </summary>
    private void buttonConnect_Click(object sender, EventArgs e)
    {
      this.cancel_process = false;
      this.stop_login = false;
      this.MailBoxList = new List<string>();
      if (this.system_login_type == "MFA")
      {
        try
        {
          this.MailBoxList = new List<string>();
          this.prstatus.Text = "Please wait... Login Process started";
          this.progressBar1.Style = ProgressBarStyle.Marquee;
          this.LoginByAzureAuthentication();
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.Message);
        }
      }
      else if (this.system_login_type == "office365")
      {
        this.username = this.office365username.Text;
        this.password = this.txtoffice365password.Text;
        this.isOffice365 = true;
        if (string.IsNullOrEmpty(this.office365username.Text))
        {
          MessageBox.Show("Enter Office 365 Email-address", this.pd_title);
          this.office365username.Focus();
        }
        else if (string.IsNullOrEmpty(this.txtoffice365password.Text))
        {
          MessageBox.Show("Enter Office 365 Password", this.pd_title);
          this.txtoffice365password.Focus();
        }
        else if (!this.IsValidEmail(this.office365username.Text))
        {
          MessageBox.Show("Enter a valid Office 365 Email-address.", this.pd_title);
          this.office365username.Focus();
        }
        else
        {
          this.prstatus.Text = "Please wait... connecting to server";
          this.buttonConnect.Text = "Connecting";
          this.progressBar1.Style = ProgressBarStyle.Marquee;
          this.LogintoServer();
          if (this.connecting_thread)
          {
            // With the admin box ticked, the signed-in user goes in first and the directory lookup
            // adds the others, deduplicated.
            if (this.checkBoxAdministrator.Checked)
            {
              this.MailBoxList.Add(this.username);
              this.usertype = "Administrator";
              this.MailBoxList = this.RetrieveExchangeMailBoxList(true);
            }
            // A list of one or none means the lookup found nobody besides the user, so the list is
            // reset to just the typed address and the user is treated as a plain user.
            if (this.MailBoxList.Count <= 1)
            {
              this.usertype = "User";
              this.MailBoxList.Clear();
              this.MailBoxList.Add(this.office365username.Text);
            }
            this.txtoffice365password.Enabled = false;
            this.office365username.Enabled = false;
            this.buttonConnect.Enabled = false;
            this.buttonDisconnect.Enabled = true;
            this.prstatus.Text = "Successfully Connected with Office365 or Exchange Server Account - Next Step Mapping OST file to Exchange Mailbox";
            this.Close();
          }
          else
          {
            this.progressBar1.Style = ProgressBarStyle.Continuous;
            this.buttonConnect.Text = "Login Now";
            this.prstatus.Text = "Unable to connect to Server. " + this.errormessage;
          }
        }
      }
      else if (this.system_login_type == "exchange")
      {
        this.username = this.office365username.Text;
        this.password = this.txtoffice365password.Text;
        this.domain_name = this.txt_server_name.Text;
        this.EX_VERSION = this.comboBoxExchangeVersion.Text;
        if (string.IsNullOrEmpty(this.txt_server_name.Text))
        {
          MessageBox.Show("Enter the IP address or  domain name.", "Enter Domain Name ", MessageBoxButtons.OK);
          this.txt_server_name.Focus();
        }
        else if (string.IsNullOrEmpty(this.office365username.Text))
        {
          MessageBox.Show("Enter username", this.pd_title);
          this.office365username.Focus();
        }
        else if (string.IsNullOrEmpty(this.txtoffice365password.Text))
        {
          MessageBox.Show("Enter password", this.pd_title);
          this.txtoffice365password.Focus();
        }
        else
        {
          this.prstatus.Text = "Please wait... connecting to server";
          this.buttonConnect.Text = "Connecting";
          this.progressBar1.Style = ProgressBarStyle.Marquee;
          this.LogintoServer();
          if (this.connecting_thread)
          {
            this.prstatus.Text = "Please wait... Loading Mailbox List";
            this.buttonConnect.Text = "Connected";
            if (this.checkBoxAdministrator.Checked)
            {
              this.MailBoxList.Add(this.username);
              this.usertype = "Administrator";
              this.MailBoxList = this.RetrieveExchangeMailBoxList(false);
            }
            if (this.MailBoxList.Count <= 1)
            {
              this.usertype = "User";
              this.MailBoxList.Clear();
              if (this.username.Contains('\\'))
              {
                this.MailBoxList.Add(this.username.Split('\\')[1].Trim());
              }
              else
                this.MailBoxList.Add(this.office365username.Text);
            }
            this.buttonConnect.Enabled = false;
            this.buttonDisconnect.Enabled = true;
            this.txtoffice365password.Enabled = false;
            this.office365username.Enabled = false;
            this.prstatus.Text = "Successfully Connected with Office365 or Exchange Server Account - Next Step Mapping OST file to Exchange Mailbox";
            this.Close();
          }
          else
          {
            this.progressBar1.Style = ProgressBarStyle.Continuous;
            this.buttonConnect.Text = "Login Now";
            this.prstatus.Text = "Unable to connect to Server. " + this.errormessage;
          }
        }
      }
      else
      {
        // Any unrecognised login type falls back to the token login.
        try
        {
          this.MailBoxList = new List<string>();
          this.prstatus.Text = "Please wait... Login Process started";
          this.progressBar1.Style = ProgressBarStyle.Marquee;
          this.LoginByAzureAuthentication();
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.Message);
        }
      }
    }

    /// <summary>
    /// Closes without logging in; connecting_thread stays as it was, which callers read as the
    /// result.
    /// </summary>
    private void buttonDisconnect_Click(object sender, EventArgs e)
    {
      this.stop_login = true;
      this.Close();
    }

    /// <summary>
    /// Enter in the password box acts like the login button, but only while that button is enabled,
    /// so a second login cannot start during a connect.
    /// </summary>
    private void txtoffice365password_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode != Keys.Return || !this.buttonConnect.Enabled)
        return;
      this.buttonConnect_Click(null, null);
    }

    /// <summary>
    /// async void, so exceptions cannot reach the caller; each stage catches its own errors and
    /// reports them in a message box.
    /// </summary>
    private async void LoginByAzureAuthentication()
    {
      try
      {
        // The token interface and access parameters are created once and reused across attempts
        // unless the caller supplies them.
        if (this._office365_interface == null)
        {
          if (this.accout_type == null)
            this.accout_type = "source";
          this._office365_interface = new Office365LoginInterface();
          this._office365_interface.accout_type = this.accout_type;
          this._office365_interface.enterprise_client_id = this.enterprise_client_id;
          this._office365_interface.enterprise_tenant_id = this.enterprise_tenant_id;
        }
        if (this._access_paramiter == null)
          this._access_paramiter = new AccessParameters();
        try
        {
          AuthenticationResult authResult = null;
          try
          {
            // Passes the "clear old login cache" choice to the token interface before any token
            // request.
            this._office365_interface._delete_action = this.checkBoxClearCache.Checked;
            this._office365_interface.accout_type = this.accout_type;
            this._access_paramiter.ClientId = this.enterprise_client_id;
            this._access_paramiter.TenantId = this.enterprise_tenant_id;
            PublicClientApplicationOptions applicationOptions = new PublicClientApplicationOptions()
            {
              ClientId = this.enterprise_client_id,
              TenantId = this.enterprise_tenant_id
            };
            // The "common" authority lets accounts from any tenant sign in; the same value is
            // recorded in the access parameters.
            string tenantType = "common";
            this._access_paramiter.Tenant_type = tenantType;
            IPublicClientApplication clientApplication = PublicClientApplicationBuilder.CreateWithApplicationOptions(applicationOptions).WithAuthority(AzureCloudInstance.AzurePublic, tenantType, true).Build();
            
            // With the cache box ticked, a fresh token is requested through GetAccessToken;
            // otherwise RefreshAccessToken is tried with an empty prior result.
            authResult = !this.checkBoxClearCache.Checked ? await this._office365_interface.RefreshAccessToken(authResult, this._access_paramiter) : await this._office365_interface.GetAccessToken(this._access_paramiter);
            await clientApplication.GetAccountsAsync();
          }
          catch (MsalException ex)
          {
            MessageBox.Show("Error acquiring access token: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            this.connecting_thread = false;
          }
          try
          {
            // A null result, which follows an MsalException, skips the connection entirely and
            // leaves connecting_thread false.
            if (authResult != null)
            {
              this._access_paramiter._office365_interface = this._office365_interface;
              this._access_paramiter.exservices = this.exservices = new ExchangeService();
              this.exservices.Url = new Uri("https://outlook.office365.com/EWS/Exchange.asmx");
              // The bearer token replaces password credentials, and X-AnchorMailbox names the
              // signed-in account so that EWS requests go to that user's mailbox.
              this.exservices.Credentials = new OAuthCredentials(authResult.AccessToken);
              this.exservices.HttpHeaders.Add("X-AnchorMailbox", authResult.Account.Username);
              try
              {
                this.username = authResult.Account.Username;
                // Same folder probe as the password paths; only after it succeeds is the account's
                // email saved for the MFA tab to prefill.
                this.exservices.FindFolders(WellKnownFolderName.MsgFolderRoot, new FolderView(int.MaxValue));
                this.connecting_thread = true;
                this.exservices.Timeout = 900000;
                try
                {
                  string defaultSetting = "LOGINTYPE:-MFA" + Environment.NewLine + "STORELOG:-" + this.LocalSourceStore + Environment.NewLine;
                  File.WriteAllText(this._default_settingPath, defaultSetting);
                  string azureSetting = "AZURE_EMAIL:-" + this.username + Environment.NewLine;
                  File.WriteAllText(this._azure_settingPath, azureSetting);
                }
                catch {}
              }
              catch (Exception ex)
              {
                this.errormessage = ex.Message;
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                this.connecting_thread = false;
              }
            }
          }
          catch (MsalException ex)
          {
            MessageBox.Show("Error acquiring access token: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            this.connecting_thread = false;
          }
          if (this.connecting_thread)
          {
            // When called off the control's thread, the UI updates are marshalled through Invoke;
            // both branches run the same steps.
            if (this.progressBar1.InvokeRequired)
            {
              this.progressBar1.Invoke(new MethodInvoker(() =>
              {
                this.prstatus.Text = "Please wait... Loading Mailbox List";
                this.buttonConnect.Text = "Connected";
                if (this.checkBoxAdministrator.Checked)
                {
                  this.MailBoxList.Add(this.username);
                  this.usertype = "Administrator";
                  this.MailBoxList = this.RetrieveExchangeMailBoxList(true);
                }
                // Unlike the password paths, only an empty list makes this a plain user, so an
                // admin whose lookup adds nobody keeps the Administrator type with a one-entry
                // list.
                if (this.MailBoxList.Count == 0)
                {
                  this.usertype = "User";
                  this.MailBoxList.Add(this.username);
                }
                this.txtoffice365password.Enabled = false;
                this.office365username.Enabled = false;
                this.buttonConnect.Enabled = false;
                this.buttonDisconnect.Enabled = true;
                this.prstatus.Text = "Successfully Connected with Office365 or Exchange Server Account - Next Step Mapping OST file to Exchange Mailbox";
                this.Close();
              }));
            }
            else
            {
              this.prstatus.Text = "Please wait... Loading Mailbox List";
              this.buttonConnect.Text = "Connected";
              if (this.checkBoxAdministrator.Checked)
              {
                this.MailBoxList.Add(this.username);
                this.usertype = "Administrator";
                this.MailBoxList = this.RetrieveExchangeMailBoxList(true);
              }
              if (this.MailBoxList.Count == 0)
              {
                this.usertype = "User";
                this.MailBoxList.Add(this.username);
              }
              this.txtoffice365password.Enabled = false;
              this.office365username.Enabled = false;
              this.buttonConnect.Enabled = false;
              this.buttonDisconnect.Enabled = true;
              this.prstatus.Text = "Successfully Connected with Office365 or Exchange Server Account - Next Step Mapping OST file to Exchange Mailbox";
              this.Close();
            }
          }
          else if (this.progressBar1.InvokeRequired)
            this.progressBar1.Invoke(new MethodInvoker(() =>
            {
              this.prstatus.Text = this.errormessage;
              this.progressBar1.Style = ProgressBarStyle.Blocks;
            }));
          else
          {
            this.prstatus.Text = this.errormessage;
            this.progressBar1.Style = ProgressBarStyle.Blocks;
          }
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.Message);
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
      }
    }

    private void button1_Click(object sender, EventArgs e)
    {
    }

    private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) => Process.Start("https://www.ixrenix.org/setting/azure-app-registration.html");

    private void linkLabel2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) => Process.Start("https://www.ixrenix.org/setting/azure-app-registration.html#appid");

    private void prstatus_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Prefills the email from the saved token login, hides the password and server fields and
    /// shows the cache option.
    /// </summary>
    private void radioButtonMFA_Click(object sender, EventArgs e)
    {
      try
      {
        if (File.Exists(this._azure_settingPath))
        {
          foreach (string readAllLine in File.ReadAllLines(this._azure_settingPath))
          {
            if (!string.IsNullOrEmpty(readAllLine) && readAllLine.Contains("AZURE_EMAIL"))
              this.azure_email = readAllLine.Replace("AZURE_EMAIL:-", "").Trim();
          }
        }
      }
      catch {}
      this.office365username.Text = this.azure_email;
      this.system_login_type = "MFA";
      this.checkBoxClearCache.Visible = true;
      this.labelMessage.Visible = true;
      this.labelTop.Text = "Enter Email Address - Then Click Login Now Button";
      this.groupBox1.Visible = false;
      this.txtoffice365password.Visible = false;
      this.label2.Visible = false;
      this.ColorChangeSelectedTab(this.radioButtonMFA);
    }

    /// <summary>
    /// Restores version, login, password and server from the Exchange settings file, then enables
    /// the server and version inputs.
    /// </summary>
    private void radioButtonExchange_Click(object sender, EventArgs e)
    {
      try
      {
        if (File.Exists(this._exchange_settingPath))
        {
          foreach (string readAllLine in File.ReadAllLines(this._exchange_settingPath))
          {
            if (!string.IsNullOrEmpty(readAllLine))
            {
              // Lines are matched by substring, so each line is checked against every key; for
              // example a "VERSION:-Exchange2010" line selects that entry in the combo box by
              // prefix search.
              if (readAllLine.Contains("VERSION"))
              {
                this.EX_VERSION = readAllLine.Replace("VERSION:-", "").Trim();
                this.comboBoxExchangeVersion.SelectedIndex = this.comboBoxExchangeVersion.FindString(this.EX_VERSION);
              }
              if (readAllLine.Contains("EMAIL"))
                this.o365_email = readAllLine.Replace("EMAIL:-", "").Trim();
              if (readAllLine.Contains("PASSWORD"))
                this.txtoffice365password.Text = EWS_Office365Login.UnprotectSetting(readAllLine.Replace("PASSWORD:-", "").Trim());
              if (readAllLine.Contains("DOMAIN"))
                this.txt_server_name.Text = readAllLine.Replace("DOMAIN:-", "").Trim();
            }
          }
        }
      }
      catch {}
      this.office365username.Text = this.o365_email;
      this.system_login_type = "exchange";
      this.checkBoxClearCache.Visible = false;
      this.labelMessage.Visible = false;
      this.labelTop.Text = "Enter Exchange Server Login Detail - Then Click Login Now Button";
      this.comboBoxExchangeVersion.Enabled = true;
      this.txt_server_name.Enabled = true;
      this.isOffice365 = false;
      this.groupBox1.Visible = true;
      this.txtoffice365password.Visible = true;
      this.label2.Visible = true;
      this.ColorChangeSelectedTab(this.radioButtonExchange);
    }

    /// <summary>
    /// Restores the Office 365 email and decrypted password, then disables the server and version
    /// inputs, which this login does not use.
    /// </summary>
    private void radioButtonBasic_Click(object sender, EventArgs e)
    {
      try
      {
        if (File.Exists(this._office365_settingPath))
        {
          foreach (string readAllLine in File.ReadAllLines(this._office365_settingPath))
          {
            if (!string.IsNullOrEmpty(readAllLine))
            {
              if (readAllLine.Contains("EMAIL"))
                this.o365_email = this.office365username.Text = readAllLine.Replace("EMAIL:-", "").Trim();
              if (readAllLine.Contains("PASSWORD"))
                this.txtoffice365password.Text = EWS_Office365Login.UnprotectSetting(readAllLine.Replace("PASSWORD:-", "").Trim());
            }
          }
        }
      }
      catch {}
      this.office365username.Text = this.o365_email;
      this.system_login_type = "office365";
      this.checkBoxClearCache.Visible = false;
      this.labelMessage.Visible = true;
      this.labelTop.Text = "Enter Office 365 Login Detail - Then Click Login Now Button";
      this.isOffice365 = true;
      this.txt_server_name.Enabled = false;
      this.comboBoxExchangeVersion.Enabled = false;
      this.groupBox1.Visible = false;
      this.txtoffice365password.Visible = true;
      this.label2.Visible = true;
      this.ColorChangeSelectedTab(this.radioButtonBasic);
    }

    /// <summary>
    /// Colours the given button as active and every other control in the left panel as inactive,
    /// except the log panel and the two heading labels, which keep their own look.
    /// </summary>
    private void ColorChangeSelectedTab(Control ctl)
    {
      foreach (Control control in this.panel4.Controls)
      {
        if (control == ctl)
        {
          control.BackColor = this.ActiveColor;
          control.ForeColor = Color.White;
        }
        else if (!(control.Name == this.panel2.Name) && !(control.Name == this.label3.Name) && !(control.Name == this.label5.Name))
        {
          control.BackColor = this.LeaveColor;
          control.ForeColor = Color.Black;
          try
          {
            control.BackgroundImage = null;
          }
          catch {}
        }
      }
    }

    /// <summary>
    /// Clears the directory's attributes, deletes its files one by one and recurses into
    /// subfolders, ignoring per-item errors, then removes the directory itself with a recursive
    /// delete whose errors reach the caller.
    /// </summary>
    public void RecursiveDelete(DirectoryInfo baseDir)
    {
      baseDir.Attributes = FileAttributes.Normal;
      try
      {
        foreach (FileInfo file in baseDir.GetFiles())
        {
          try
          {
            file.Delete();
          }
          catch {}
        }
      }
      catch {}
      foreach (DirectoryInfo directory in baseDir.GetDirectories())
      {
        try
        {
          this.RecursiveDelete(directory);
        }
        catch {}
      }
      baseDir.Delete(true);
    }

    /// <summary>
    /// Empties the log folder by deleting and recreating it; any error, including an unset log
    /// path, is ignored without a message.
    /// </summary>
    private void button2_Click(object sender, EventArgs e)
    {
      try
      {
        DirectoryInfo baseDir = new DirectoryInfo(this.LocalSourceStore);
        this.RecursiveDelete(baseDir);
        Directory.CreateDirectory(this.LocalSourceStore);
        MessageBox.Show("Log File clean process has been complete");
      }
      catch {}
    }

    /// <summary>
    /// Opens the log folder in the shell only if the path is set and exists.
    /// </summary>
    private void button1_Click_1(object sender, EventArgs e)
    {
      if (string.IsNullOrEmpty(this.LocalSourceStore) || !Directory.Exists(this.LocalSourceStore))
        return;
      Process.Start(this.LocalSourceStore);
    }

    /// <summary>
    /// Releases designer components before the base form cleanup.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout: the admin box starts ticked, the log path box is read-only, and the server
    /// and version inputs start disabled until the Exchange tab enables them.
    /// </summary>
    private void InitializeComponent()
    {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EWS_Office365Login));
            this.prstatus = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.buttonDisconnect = new System.Windows.Forms.Button();
            this.txtoffice365password = new System.Windows.Forms.TextBox();
            this.buttonConnect = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.office365username = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txt_server_name = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBoxExchangeVersion = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBoxClearCache = new System.Windows.Forms.CheckBox();
            this.checkBoxAdministrator = new System.Windows.Forms.CheckBox();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.panel6 = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.panel5 = new System.Windows.Forms.Panel();
            this.radioButtonExchange = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.buttonChangeLocation = new System.Windows.Forms.Button();
            this.textBoxLog = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.radioButtonBasic = new System.Windows.Forms.Button();
            this.radioButtonMFA = new System.Windows.Forms.Button();
            this.panel3 = new System.Windows.Forms.Panel();
            this.labelTop = new System.Windows.Forms.Label();
            this.labelMessage = new System.Windows.Forms.Label();
            this.panelLeftBar = new System.Windows.Forms.Panel();
            this.groupBox1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // prstatus
            // 
            this.prstatus.AutoSize = true;
            this.prstatus.BackColor = System.Drawing.Color.Transparent;
            this.prstatus.ForeColor = System.Drawing.Color.Black;
            this.prstatus.Location = new System.Drawing.Point(407, 287);
            this.prstatus.Name = "prstatus";
            this.prstatus.Size = new System.Drawing.Size(52, 13);
            this.prstatus.TabIndex = 46;
            this.prstatus.Text = "---------------";
            this.prstatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.prstatus.Click += new System.EventHandler(this.prstatus_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.ForeColor = System.Drawing.Color.White;
            this.progressBar1.Location = new System.Drawing.Point(271, 320);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(444, 10);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar1.TabIndex = 45;
            // 
            // buttonDisconnect
            // 
            this.buttonDisconnect.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(107)))), ((int)(((byte)(92)))), ((int)(((byte)(115)))));
            this.buttonDisconnect.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.buttonDisconnect.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonDisconnect.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonDisconnect.ForeColor = System.Drawing.Color.White;
            this.buttonDisconnect.Location = new System.Drawing.Point(519, 336);
            this.buttonDisconnect.Name = "buttonDisconnect";
            this.buttonDisconnect.Size = new System.Drawing.Size(104, 36);
            this.buttonDisconnect.TabIndex = 43;
            this.buttonDisconnect.Text = "Cancel";
            this.buttonDisconnect.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonDisconnect.UseVisualStyleBackColor = false;
            this.buttonDisconnect.Click += new System.EventHandler(this.buttonDisconnect_Click);
            // 
            // txtoffice365password
            // 
            this.txtoffice365password.Location = new System.Drawing.Point(121, 54);
            this.txtoffice365password.Name = "txtoffice365password";
            this.txtoffice365password.Size = new System.Drawing.Size(320, 20);
            this.txtoffice365password.TabIndex = 38;
            this.txtoffice365password.UseSystemPasswordChar = true;
            this.txtoffice365password.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtoffice365password_KeyDown);
            // 
            // buttonConnect
            // 
            this.buttonConnect.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(142)))), ((int)(((byte)(207)))));
            this.buttonConnect.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.buttonConnect.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonConnect.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonConnect.ForeColor = System.Drawing.Color.White;
            this.buttonConnect.Location = new System.Drawing.Point(324, 336);
            this.buttonConnect.Name = "buttonConnect";
            this.buttonConnect.Size = new System.Drawing.Size(189, 36);
            this.buttonConnect.TabIndex = 34;
            this.buttonConnect.Text = "Login Now";
            this.buttonConnect.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonConnect.UseVisualStyleBackColor = false;
            this.buttonConnect.Click += new System.EventHandler(this.buttonConnect_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.Black;
            this.label2.Location = new System.Drawing.Point(14, 54);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(81, 17);
            this.label2.TabIndex = 36;
            this.label2.Text = "Password : ";
            // 
            // office365username
            // 
            this.office365username.Location = new System.Drawing.Point(121, 18);
            this.office365username.Name = "office365username";
            this.office365username.Size = new System.Drawing.Size(320, 20);
            this.office365username.TabIndex = 37;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.ForeColor = System.Drawing.Color.Black;
            this.label6.Location = new System.Drawing.Point(9, 18);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(106, 17);
            this.label6.TabIndex = 35;
            this.label6.Text = "Email Address :";
            // 
            // txt_server_name
            // 
            this.txt_server_name.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txt_server_name.Enabled = false;
            this.txt_server_name.Location = new System.Drawing.Point(147, 54);
            this.txt_server_name.Name = "txt_server_name";
            this.txt_server_name.Size = new System.Drawing.Size(294, 20);
            this.txt_server_name.TabIndex = 42;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.ForeColor = System.Drawing.Color.Black;
            this.label4.Location = new System.Drawing.Point(14, 57);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(62, 17);
            this.label4.TabIndex = 41;
            this.label4.Text = "Server : ";
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.Color.Transparent;
            this.groupBox1.Controls.Add(this.comboBoxExchangeVersion);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.txt_server_name);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Location = new System.Drawing.Point(266, 64);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(457, 86);
            this.groupBox1.TabIndex = 48;
            this.groupBox1.TabStop = false;
            // 
            // comboBoxExchangeVersion
            // 
            this.comboBoxExchangeVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxExchangeVersion.Enabled = false;
            this.comboBoxExchangeVersion.FormattingEnabled = true;
            this.comboBoxExchangeVersion.Location = new System.Drawing.Point(147, 19);
            this.comboBoxExchangeVersion.Name = "comboBoxExchangeVersion";
            this.comboBoxExchangeVersion.Size = new System.Drawing.Size(294, 21);
            this.comboBoxExchangeVersion.TabIndex = 46;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Black;
            this.label1.Location = new System.Drawing.Point(9, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(130, 17);
            this.label1.TabIndex = 45;
            this.label1.Text = "Exchange Version :";
            // 
            // checkBoxClearCache
            // 
            this.checkBoxClearCache.AutoSize = true;
            this.checkBoxClearCache.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxClearCache.Location = new System.Drawing.Point(292, 44);
            this.checkBoxClearCache.Name = "checkBoxClearCache";
            this.checkBoxClearCache.Size = new System.Drawing.Size(149, 17);
            this.checkBoxClearCache.TabIndex = 58;
            this.checkBoxClearCache.Text = "Clear old login cache data";
            this.checkBoxClearCache.UseVisualStyleBackColor = false;
            // 
            // checkBoxAdministrator
            // 
            this.checkBoxAdministrator.AutoSize = true;
            this.checkBoxAdministrator.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxAdministrator.Checked = true;
            this.checkBoxAdministrator.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxAdministrator.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBoxAdministrator.Location = new System.Drawing.Point(268, 283);
            this.checkBoxAdministrator.Name = "checkBoxAdministrator";
            this.checkBoxAdministrator.Size = new System.Drawing.Size(96, 21);
            this.checkBoxAdministrator.TabIndex = 57;
            this.checkBoxAdministrator.Text = "I am Admin";
            this.checkBoxAdministrator.UseVisualStyleBackColor = false;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.statusStrip1.Location = new System.Drawing.Point(0, 515);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(202, 22);
            this.statusStrip1.TabIndex = 60;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panel1.Controls.Add(this.office365username);
            this.panel1.Controls.Add(this.txtoffice365password);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.label6);
            this.panel1.Controls.Add(this.checkBoxClearCache);
            this.panel1.Location = new System.Drawing.Point(268, 186);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(457, 91);
            this.panel1.TabIndex = 61;
            // 
            // panel4
            // 
            this.panel4.BackColor = System.Drawing.Color.White;
            this.panel4.Controls.Add(this.panel6);
            this.panel4.Controls.Add(this.label5);
            this.panel4.Controls.Add(this.panel5);
            this.panel4.Controls.Add(this.radioButtonExchange);
            this.panel4.Controls.Add(this.panel2);
            this.panel4.Controls.Add(this.label3);
            this.panel4.Controls.Add(this.radioButtonBasic);
            this.panel4.Controls.Add(this.radioButtonMFA);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(255, 427);
            this.panel4.TabIndex = 62;
            // 
            // panel6
            // 
            this.panel6.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(142)))), ((int)(((byte)(207)))));
            this.panel6.Location = new System.Drawing.Point(55, 34);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(130, 2);
            this.panel6.TabIndex = 70;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.BackColor = System.Drawing.Color.Transparent;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(12, 15);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(233, 13);
            this.label5.TabIndex = 69;
            this.label5.Text = "Please select user Mailbox Login Type :";
            // 
            // panel5
            // 
            this.panel5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.panel5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(142)))), ((int)(((byte)(207)))));
            this.panel5.Location = new System.Drawing.Point(54, 304);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(130, 2);
            this.panel5.TabIndex = 68;
            // 
            // radioButtonExchange
            // 
            this.radioButtonExchange.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(123)))), ((int)(((byte)(66)))));
            this.radioButtonExchange.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.radioButtonExchange.FlatAppearance.BorderSize = 0;
            this.radioButtonExchange.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.MenuHighlight;
            this.radioButtonExchange.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.radioButtonExchange.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.radioButtonExchange.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.radioButtonExchange.Font = new System.Drawing.Font("MS Reference Specialty", 12.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.radioButtonExchange.ForeColor = System.Drawing.Color.White;
            this.radioButtonExchange.Location = new System.Drawing.Point(3, 87);
            this.radioButtonExchange.Name = "radioButtonExchange";
            this.radioButtonExchange.Size = new System.Drawing.Size(248, 37);
            this.radioButtonExchange.TabIndex = 25;
            this.radioButtonExchange.Text = "Exchange Server(All Exchange Version)";
            this.radioButtonExchange.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.radioButtonExchange.UseVisualStyleBackColor = false;
            this.radioButtonExchange.Click += new System.EventHandler(this.radioButtonExchange_Click);
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.panel2.BackColor = System.Drawing.Color.Transparent;
            this.panel2.Controls.Add(this.button1);
            this.panel2.Controls.Add(this.button2);
            this.panel2.Controls.Add(this.buttonChangeLocation);
            this.panel2.Controls.Add(this.textBoxLog);
            this.panel2.Location = new System.Drawing.Point(3, 311);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(249, 111);
            this.panel2.TabIndex = 67;
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(142)))), ((int)(((byte)(207)))));
            this.button1.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button1.ForeColor = System.Drawing.Color.White;
            this.button1.Location = new System.Drawing.Point(3, 29);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(124, 29);
            this.button1.TabIndex = 70;
            this.button1.Text = "Open";
            this.button1.UseVisualStyleBackColor = false;
            this.button1.Click += new System.EventHandler(this.button1_Click_1);
            // 
            // button2
            // 
            this.button2.BackColor = System.Drawing.Color.Brown;
            this.button2.FlatAppearance.BorderColor = System.Drawing.Color.SlateBlue;
            this.button2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button2.ForeColor = System.Drawing.Color.White;
            this.button2.Location = new System.Drawing.Point(52, 67);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(130, 29);
            this.button2.TabIndex = 69;
            this.button2.Text = "Clean Logs";
            this.button2.UseVisualStyleBackColor = false;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // buttonChangeLocation
            // 
            this.buttonChangeLocation.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(107)))), ((int)(((byte)(92)))), ((int)(((byte)(115)))));
            this.buttonChangeLocation.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.buttonChangeLocation.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonChangeLocation.ForeColor = System.Drawing.Color.White;
            this.buttonChangeLocation.Location = new System.Drawing.Point(133, 29);
            this.buttonChangeLocation.Name = "buttonChangeLocation";
            this.buttonChangeLocation.Size = new System.Drawing.Size(113, 29);
            this.buttonChangeLocation.TabIndex = 68;
            this.buttonChangeLocation.Text = "Change";
            this.buttonChangeLocation.UseVisualStyleBackColor = false;
            this.buttonChangeLocation.Click += new System.EventHandler(this.buttonChangeLocation_Click);
            // 
            // textBoxLog
            // 
            this.textBoxLog.Enabled = false;
            this.textBoxLog.Location = new System.Drawing.Point(3, 3);
            this.textBoxLog.Name = "textBoxLog";
            this.textBoxLog.Size = new System.Drawing.Size(243, 20);
            this.textBoxLog.TabIndex = 66;
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(36, 285);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(182, 13);
            this.label3.TabIndex = 67;
            this.label3.Text = "Default Log Storage Location :";
            // 
            // radioButtonBasic
            // 
            this.radioButtonBasic.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(123)))), ((int)(((byte)(66)))));
            this.radioButtonBasic.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.radioButtonBasic.FlatAppearance.BorderSize = 0;
            this.radioButtonBasic.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.MenuHighlight;
            this.radioButtonBasic.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.radioButtonBasic.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.radioButtonBasic.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.radioButtonBasic.Font = new System.Drawing.Font("MS Reference Specialty", 12.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.radioButtonBasic.ForeColor = System.Drawing.Color.White;
            this.radioButtonBasic.Location = new System.Drawing.Point(3, 129);
            this.radioButtonBasic.Name = "radioButtonBasic";
            this.radioButtonBasic.Size = new System.Drawing.Size(249, 36);
            this.radioButtonBasic.TabIndex = 20;
            this.radioButtonBasic.Text = "Office365 - Basic Authentication";
            this.radioButtonBasic.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.radioButtonBasic.UseVisualStyleBackColor = false;
            this.radioButtonBasic.Click += new System.EventHandler(this.radioButtonBasic_Click);
            // 
            // radioButtonMFA
            // 
            this.radioButtonMFA.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(112)))), ((int)(((byte)(186)))));
            this.radioButtonMFA.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.radioButtonMFA.FlatAppearance.BorderSize = 0;
            this.radioButtonMFA.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.MenuHighlight;
            this.radioButtonMFA.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.radioButtonMFA.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.radioButtonMFA.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.radioButtonMFA.Font = new System.Drawing.Font("MS Reference Specialty", 12.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.radioButtonMFA.ForeColor = System.Drawing.Color.White;
            this.radioButtonMFA.Location = new System.Drawing.Point(3, 44);
            this.radioButtonMFA.Name = "radioButtonMFA";
            this.radioButtonMFA.Size = new System.Drawing.Size(248, 39);
            this.radioButtonMFA.TabIndex = 28;
            this.radioButtonMFA.Text = "Office 365 - Multi Factor Authentication";
            this.radioButtonMFA.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.radioButtonMFA.UseVisualStyleBackColor = false;
            this.radioButtonMFA.Click += new System.EventHandler(this.radioButtonMFA_Click);
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(244)))), ((int)(((byte)(244)))));
            this.panel3.Controls.Add(this.labelTop);
            this.panel3.ForeColor = System.Drawing.Color.White;
            this.panel3.Location = new System.Drawing.Point(256, 5);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(476, 45);
            this.panel3.TabIndex = 63;
            // 
            // labelTop
            // 
            this.labelTop.AutoSize = true;
            this.labelTop.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelTop.ForeColor = System.Drawing.Color.Black;
            this.labelTop.Location = new System.Drawing.Point(10, 14);
            this.labelTop.Name = "labelTop";
            this.labelTop.Size = new System.Drawing.Size(356, 13);
            this.labelTop.TabIndex = 0;
            this.labelTop.Text = "Please Click - Login Now Button to Start Authrization Process";
            // 
            // labelMessage
            // 
            this.labelMessage.AutoSize = true;
            this.labelMessage.Location = new System.Drawing.Point(265, 161);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(295, 13);
            this.labelMessage.TabIndex = 64;
            this.labelMessage.Text = "Please Click - Login Now Button to Start Authrization Process";
            // 
            // panelLeftBar
            // 
            this.panelLeftBar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(71)))), ((int)(((byte)(168)))), ((int)(((byte)(252)))));
            this.panelLeftBar.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelLeftBar.Location = new System.Drawing.Point(255, 0);
            this.panelLeftBar.Name = "panelLeftBar";
            this.panelLeftBar.Size = new System.Drawing.Size(1, 427);
            this.panelLeftBar.TabIndex = 65;
            // 
            // EWS_Office365Login
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(732, 427);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panelLeftBar);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.checkBoxAdministrator);
            this.Controls.Add(this.prstatus);
            this.Controls.Add(this.buttonDisconnect);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.buttonConnect);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EWS_Office365Login";
            this.Text = "Login to Office 365 Account";
            this.Load += new System.EventHandler(this.EWS_Office365Login_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

    }
  }
}
