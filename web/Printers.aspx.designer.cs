// Control fields of Printers.aspx, one per control of its markup.
public partial class Printers
{
    protected global::System.Web.UI.WebControls.GridView gvPrinters;
    protected global::System.Web.UI.WebControls.HiddenField hdnSort;
    protected global::System.Web.UI.WebControls.Label lblUserMsg;
}
