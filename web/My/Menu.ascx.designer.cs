// Control fields of My/Menu.ascx, one per control of its markup.
namespace My
{
    public partial class Menu
    {
        protected global::System.Web.UI.WebControls.Menu mnuSecurePrint;
    }
}
