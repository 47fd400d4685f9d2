// Control fields of DeviceViewEdit.aspx, one per control of its markup.
public partial class DeviceViewEdit
{
    protected global::System.Web.UI.WebControls.DetailsView DetailsView1;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource2;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource3;
}
