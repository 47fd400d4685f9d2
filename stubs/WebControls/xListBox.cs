// Stand-in for the xListControls.xListBox web control (a ListBox whose browser-side item changes come back on postback).
using System.Web.UI.WebControls;

namespace xListControls
{
    public class xListBox : ListBox
    {
    }
}
