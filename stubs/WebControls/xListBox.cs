// Stand-in for the xListControls.xListBox web control (a ListBox whose browser-side item changes come back on postback).
using System.Collections.Specialized;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace xListControls
{
    // Beside the list it renders a hidden field "<name>$items" that the form's submit fills with the list's options,
    // one a line as "value" or "value<TAB>text"; on postback the items are taken from it.
    public class xListBox : ListBox
    {
        const string Script = "function xListBox_Save(id) { var l = document.getElementById(id), s = []; if (!l) return;" +
            " for (var i = 0; i < l.options.length; i++) { var o = l.options[i]; s.push(o.value + (o.text != o.value ? '\\t' + o.text : '')); }" +
            " document.getElementById(id + '_items').value = s.join('\\n'); }";

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            if (Page == null) return;
            Page.RegisterRequiresPostBack(this);
            Page.ClientScript.RegisterClientScriptBlock(typeof(xListBox), "save", Script, true);
            Page.ClientScript.RegisterOnSubmitStatement(typeof(xListBox), ClientID, "xListBox_Save('" + ClientID + "');");
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            StringBuilder items = new StringBuilder();
            foreach (ListItem item in Items)
                items.Append(items.Length == 0 ? "" : "\n").Append(item.Value).Append(item.Text != item.Value ? "\t" + item.Text : "");
            writer.Write("<input type=\"hidden\" name=\"" + UniqueID + "$items\" id=\"" + ClientID + "_items\" value=\"" + HttpUtility.HtmlAttributeEncode(items.ToString()) + "\" />");
        }

        protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string items = postCollection[postDataKey + "$items"];
            if (items != null)
            {
                Items.Clear();
                foreach (string line in items.Split('\n'))
                {
                    if (line == "") continue;
                    string[] parts = line.Split('\t');
                    Items.Add(new ListItem(parts.Length > 1 ? parts[1] : parts[0], parts[0]));
                }
            }
            return base.LoadPostData(postDataKey, postCollection);
        }
    }
}
