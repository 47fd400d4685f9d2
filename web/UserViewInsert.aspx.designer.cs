// Control fields of UserViewInsert.aspx, one per control of its markup.
public partial class UserViewInsert
{
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource2;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource3;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource4;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource5;
    protected global::System.Web.UI.WebControls.DetailsView UserDetailsView;
}
