// Control fields of UserPreferences.aspx, one per control of its markup.
public partial class UserPreferences
{
    protected global::System.Web.UI.WebControls.Label Lalnote;
    protected global::System.Web.UI.WebControls.Label LblTempCard;
    protected global::System.Web.UI.WebControls.Label LblUserName;
    protected global::System.Web.UI.WebControls.Label lblQuota;
    protected global::System.Web.UI.WebControls.Label lblUserMsg;
}
