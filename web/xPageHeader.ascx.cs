/*
 * Shows the hosting page's title in a header label on every request and, on the first load only,
 * colors it from a custom configuration section.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using System.Web.Profile;
using System.Web.Security;
using System.Configuration;

public partial class Header : System.Web.UI.UserControl
{
    protected void Page_Load(object sender, EventArgs e)
    {
        
        if (!IsPostBack)
        {
            MyCustomConfigurationHandler configObject =
                  (MyCustomConfigurationHandler)ConfigurationManager.GetSection("customSection/settings");

            lblWinName.ForeColor = configObject.HeaderForeColor;
        }

        // This runs on postbacks too, so the label shows whatever title the page has when this
        // control loads.
        lblWinName.Text = this.Page.Title;
    }

    #region Properties

    protected DefaultProfile Profile
    {
        // The cast throws InvalidCastException if the request's profile is not a DefaultProfile.
        get { return (DefaultProfile)Context.Profile; }
    }

    protected HttpApplication ApplicationInstance
    {
        get { return Context.ApplicationInstance; }
    }

    #endregion
}
