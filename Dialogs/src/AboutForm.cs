using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dialogs;
using SqlitePasswordRecovery;
using System.Data.SQLite;
using System.Management;
using System.Security;

namespace Dialogs
{
    internal class AboutForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox avatar;
        private System.Windows.Forms.Label Above;
        private System.Windows.Forms.Label Version;
        private System.Windows.Forms.Label Copyright;
        private System.Windows.Forms.Label Company;
        private System.Windows.Forms.Button OK_btn;
        private System.Windows.Forms.Label Insideer;
        private System.Windows.Forms.Label Product;
        private System.Windows.Forms.Label Label_Version;
        private System.Windows.Forms.Label Label_Copyright;
        private System.Windows.Forms.Label Label_Company;
        private System.Windows.Forms.Label Label_Serial;
        private System.Windows.Forms.Label USED_date;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label Company_url;
        /// <summary>
        /// Set by setMachine_id and shown in the serial label; if it is still null at load,
        /// String.Format renders it as empty text.
        /// </summary>
        private string machine_id;
        /// <summary>
        /// Must be set before Load; if it is null, AssemblyInfo_Load throws a
        /// NullReferenceException on its first line.
        /// </summary>
        private SqlitePasswordRecovery.Product pd;
        private SqlitePasswordRecovery.Lisense ls;

        /// <summary>
        /// Disposes the designer container only when called through Dispose(), not from a
        /// finalizer, and then lets the base form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Builds the fixed layout. The OK button is also the AcceptButton and returns
        /// DialogResult.Cancel, so clicking it or pressing Enter closes the dialog with Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
            Above = new System.Windows.Forms.Label();
            Version = new System.Windows.Forms.Label();
            Copyright = new System.Windows.Forms.Label();
            Company = new System.Windows.Forms.Label();
            OK_btn = new System.Windows.Forms.Button();
            avatar = new System.Windows.Forms.PictureBox();
            Insideer = new System.Windows.Forms.Label();
            Product = new System.Windows.Forms.Label();
            Label_Version = new System.Windows.Forms.Label();
            Label_Copyright = new System.Windows.Forms.Label();
            Label_Company = new System.Windows.Forms.Label();
            Label_Serial = new System.Windows.Forms.Label();
            USED_date = new System.Windows.Forms.Label();
            label14 = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            Company_url = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(avatar)).BeginInit();
            this.SuspendLayout();
            // 
            // Above
            // 
            Above.AutoSize = true;
            Above.Location = new System.Drawing.Point(9, 73);
            Above.Margin = new System.Windows.Forms.Padding(6, 0, 3, 0);
            Above.MaximumSize = new System.Drawing.Size(0, 17);
            Above.Name = "Above";
            Above.Size = new System.Drawing.Size(84, 13);
            Above.TabIndex = 19;
            Above.Text = "Product Version";
            Above.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Version
            // 
            Version.AutoSize = true;
            Version.Location = new System.Drawing.Point(9, 96);
            Version.Margin = new System.Windows.Forms.Padding(6, 0, 3, 0);
            Version.MaximumSize = new System.Drawing.Size(0, 17);
            Version.Name = "Version";
            Version.Size = new System.Drawing.Size(51, 13);
            Version.TabIndex = 0;
            Version.Text = "Product:";
            Version.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Copyright
            // 
            Copyright.AutoSize = true;
            Copyright.Location = new System.Drawing.Point(9, 118);
            Copyright.Margin = new System.Windows.Forms.Padding(6, 0, 3, 0);
            Copyright.MaximumSize = new System.Drawing.Size(0, 17);
            Copyright.Name = "Copyright";
            Copyright.Size = new System.Drawing.Size(60, 13);
            Copyright.TabIndex = 21;
            Copyright.Text = "Copyright:";
            Copyright.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Company
            // 
            Company.AutoSize = true;
            Company.Location = new System.Drawing.Point(9, 141);
            Company.Margin = new System.Windows.Forms.Padding(6, 0, 3, 0);
            Company.MaximumSize = new System.Drawing.Size(0, 17);
            Company.Name = "Company";
            Company.Size = new System.Drawing.Size(91, 13);
            Company.TabIndex = 22;
            Company.Text = "Support Version:";
            Company.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // OK_btn
            // 
            OK_btn.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            OK_btn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            OK_btn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            OK_btn.Location = new System.Drawing.Point(140, 251);
            OK_btn.Name = "OK_btn";
            OK_btn.Size = new System.Drawing.Size(83, 30);
            OK_btn.TabIndex = 24;
            OK_btn.Text = "OK";
            // 
            // avatar
            // 
            avatar.Image = ((System.Drawing.Image)(resources.GetObject("avatar.Image")));
            avatar.Location = new System.Drawing.Point(10, 12);
            avatar.Name = "avatar";
            avatar.Size = new System.Drawing.Size(267, 50);
            avatar.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            avatar.TabIndex = 12;
            avatar.TabStop = false;
            avatar.Click += new System.EventHandler(this.avatar_Click);
            // 
            // Insideer
            // 
            Insideer.AutoSize = true;
            Insideer.Font = new System.Drawing.Font("Comic Sans MS", 12.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            Insideer.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            Insideer.Location = new System.Drawing.Point(8, 220);
            Insideer.Name = "Insideer";
            Insideer.Size = new System.Drawing.Size(158, 16);
            Insideer.TabIndex = 25;
            Insideer.Text = "Vendor Software LTD";
            // 
            // Product
            // 
            Product.AutoSize = true;
            Product.Location = new System.Drawing.Point(124, 75);
            Product.Name = "Product";
            Product.Size = new System.Drawing.Size(16, 13);
            Product.TabIndex = 27;
            Product.Text = "...";
            Product.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Label_Version
            // 
            Label_Version.AutoSize = true;
            Label_Version.Location = new System.Drawing.Point(124, 97);
            Label_Version.Name = "Label_Version";
            Label_Version.Size = new System.Drawing.Size(22, 13);
            Label_Version.TabIndex = 28;
            Label_Version.Text = "0.1";
            Label_Version.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Label_Copyright
            // 
            Label_Copyright.AutoSize = true;
            Label_Copyright.Location = new System.Drawing.Point(124, 122);
            Label_Copyright.Name = "Label_Copyright";
            Label_Copyright.Size = new System.Drawing.Size(19, 13);
            Label_Copyright.TabIndex = 29;
            Label_Copyright.Text = "...";
            Label_Copyright.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Label_Company
            // 
            Label_Company.AutoSize = true;
            Label_Company.Location = new System.Drawing.Point(124, 143);
            Label_Company.Name = "Label_Company";
            Label_Company.Size = new System.Drawing.Size(19, 13);
            Label_Company.TabIndex = 30;
            Label_Company.Text = "...";
            Label_Company.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Label_Serial
            // 
            Label_Serial.AutoSize = true;
            Label_Serial.Font = new System.Drawing.Font("Comic Sans MS", 8.25F);
            Label_Serial.ForeColor = System.Drawing.Color.Blue;
            Label_Serial.Location = new System.Drawing.Point(168, 222);
            Label_Serial.Name = "Label_Serial";
            Label_Serial.Size = new System.Drawing.Size(19, 13);
            Label_Serial.TabIndex = 31;
            Label_Serial.Text = "...";
            // 
            // USED_date
            // 
            USED_date.AutoSize = true;
            USED_date.Location = new System.Drawing.Point(9, 166);
            USED_date.Name = "USED_date";
            USED_date.Size = new System.Drawing.Size(56, 13);
            USED_date.TabIndex = 32;
            USED_date.Text = "USED Until";
            // 
            // label14
            // 
            label14.AutoSize = true;
            label14.Location = new System.Drawing.Point(124, 166);
            label14.Name = "label14";
            label14.Size = new System.Drawing.Size(148, 13);
            label14.TabIndex = 33;
            label14.Text = "support@vendor.example";
            label14.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(124, 193);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(165, 13);
            label1.TabIndex = 35;
            label1.Text = "http://shop.example/mail.html";
            label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Company_url
            // 
            Company_url.AutoSize = true;
            Company_url.Location = new System.Drawing.Point(9, 193);
            Company_url.Name = "Company_url";
            Company_url.Size = new System.Drawing.Size(52, 13);
            Company_url.TabIndex = 34;
            Company_url.Text = "Buy etc:";
            // 
            // AboutForm
            // 
            AcceptButton = OK_btn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            ClientSize = new System.Drawing.Size(356, 293);
            this.Controls.Add(label1);
            this.Controls.Add(Company_url);
            this.Controls.Add(label14);
            this.Controls.Add(USED_date);
            this.Controls.Add(Label_Serial);
            this.Controls.Add(Label_Company);
            this.Controls.Add(Label_Copyright);
            this.Controls.Add(Label_Version);
            this.Controls.Add(Product);
            this.Controls.Add(Insideer);
            this.Controls.Add(OK_btn);
            this.Controls.Add(Company);
            this.Controls.Add(Copyright);
            this.Controls.Add(Version);
            this.Controls.Add(Above);
            this.Controls.Add(avatar);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "AboutForm";
            this.Padding = new System.Windows.Forms.Padding(9);
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About ...";
            this.Load += new System.EventHandler(this.AssemblyInfo_Load);
            ((System.ComponentModel.ISupportInitialize)(avatar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        public void setMachine_id(string str)
        {
            this.machine_id = str;
        }

        public string GetSerial()
        {
            return this.machine_id;
        }



        public void SetProduct(Product tmp_pd)
        {
            this.pd = tmp_pd;
        }

        public Product getProductData()
        {
            return this.pd;
        }



        public void SetLicense(Lisense tmp_ls)
        {
            this.ls = tmp_ls;
        }

        public Lisense GetLicense()
        {
            return this.ls;
        }

        public AboutForm()
        {
            InitializeComponent();
        }



        public string GetAppVersion()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public string GetCopyright()
        {
            // Passing false skips inherited attributes; an assembly without the attribute yields
            // an empty array, so the method returns an empty string.
            var attribs = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false);
            if (attribs.Length == 0)
                return "";
            return ((System.Reflection.AssemblyCopyrightAttribute)attribs[0]).Copyright;
        }

        public string GetCompany()
        {
            // Same lookup as GetCopyright, but for AssemblyCompanyAttribute, with the same
            // empty-string result when the attribute is absent.
            var attribs = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCompanyAttribute), false);
            if (attribs.Length == 0)
                return "";
            return ((System.Reflection.AssemblyCompanyAttribute)attribs[0]).Company;
        }


        private void AssemblyInfo_Load(object sender, EventArgs e)
        {
            // The title, version and serial lines go through format strings from the string table,
            // so the wording shown depends on those entries and their placeholders.
            this.Text = String.Format(ResourceStrings.StringTable.Get(8718), getProductData().pd_title);
            Label_Version.Text = String.Format(ResourceStrings.StringTable.Get(8740), getProductData().pd_version);
            Product.Text = getProductData().pd_title;
            Label_Copyright.Text = GetCopyright();
            Label_Company.Text = GetCompany();
            Label_Serial.Text = String.Format(ResourceStrings.StringTable.Get(8768), GetSerial());
            label14.Text = getProductData().pd_support;
            label1.Text = getProductData().pd_buyurl;
        }


        private void avatar_Click(object sender, EventArgs e)
        {

        }

    }
}
