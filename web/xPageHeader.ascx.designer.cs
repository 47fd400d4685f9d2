// Control fields of xPageHeader.ascx, one per control of its markup.
public partial class Header
{
    protected global::System.Web.UI.WebControls.Label lblWinName;
}
