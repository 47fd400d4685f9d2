/*
 * Sets up the shared site menu on first load. It reads menu colours from the custom configuration
 * section "customSection/settings" and applies them to mnuSecurePrint. When the request carries an
 * "Admin" cookie, it also appends six administration links.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


namespace My
{
    public partial class Menu : System.Web.UI.UserControl
    {
        protected void Page_Load(Object sender, EventArgs e)
        {
            // Colours and admin items are set only on the initial request, not again on postbacks.
            if (!(IsPostBack))
            {
                // Get color defined in web.config
                MyCustomConfigurationHandler configObject = (MyCustomConfigurationHandler)System.Configuration.ConfigurationManager.GetSection("customSection/settings");
                // GetSection returns null when the section is absent from configuration, so this
                // property access would throw in that case.
                mnuSecurePrint.ForeColor = configObject.MenuForeColor;
                // The hover colours go on StaticHoverStyle, so they affect only the static
                // (top-level) items.
                mnuSecurePrint.StaticHoverStyle.ForeColor = configObject.MenuHoverForeColor;
                mnuSecurePrint.StaticHoverStyle.BackColor = configObject.MenuHoverBackColor;

                // Display admin options only to logged admins
                if (Request.Cookies["Admin"] != null)
                {
                    // Each admin item uses the same string for Value and Text, and an
                    // application-relative "~/" URL. They are appended after any items declared in
                    // markup, in this order: Printers, Devices, Users, Log, Settings, Reports.
                    MenuItem Item_Printers = new MenuItem();
                    Item_Printers.NavigateUrl = "~/Printers.aspx";
                    Item_Printers.Value = "Printers";
                    Item_Printers.Text = "Printers";
                    mnuSecurePrint.Items.Add(Item_Printers);

                    MenuItem Item_Devices = new MenuItem();
                    Item_Devices.NavigateUrl = "~/Devices.aspx";
                    Item_Devices.Value = "Devices";
                    Item_Devices.Text = "Devices";
                    mnuSecurePrint.Items.Add(Item_Devices);

                    MenuItem Item_Users = new MenuItem();
                    Item_Users.NavigateUrl = "~/Users.aspx";
                    Item_Users.Value = "Users";
                    Item_Users.Text = "Users";
                    mnuSecurePrint.Items.Add(Item_Users);

                    MenuItem Item_Log = new MenuItem();
                    Item_Log.NavigateUrl = "~/Log.aspx";
                    Item_Log.Value = "Log";
                    Item_Log.Text = "Log";
                    mnuSecurePrint.Items.Add(Item_Log);

                    MenuItem Item_Settings = new MenuItem();
                    Item_Settings.NavigateUrl = "~/Settings.aspx";
                    Item_Settings.Value = "Settings";
                    Item_Settings.Text = "Settings";
                    mnuSecurePrint.Items.Add(Item_Settings);

                    MenuItem Item_Reports = new MenuItem();
                    Item_Reports.NavigateUrl = "~/Reports.aspx";
                    Item_Reports.Value = "Reports";
                    Item_Reports.Text = "Reports";
                    mnuSecurePrint.Items.Add(Item_Reports);
                }
            }
        }

        #region " Web Form Designer Generated Code "

        //This call is required by the Web Form Designer.
        [System.Diagnostics.DebuggerStepThrough()]
        protected override void OnInit(EventArgs e)
        {
            //CODEGEN: This method call is required by the Web Form Designer
            //Do not modify it using the code editor.
            InitializeComponent();
            // InitializeComponent runs before the base OnInit, so any wiring it does is in place
            // before the Init event fires.
            base.OnInit(e);
        }

        /// <summary>
        ///        Required method for Designer support - do not modify
        ///        the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
        #endregion
    }
}
