/*
 * An ITemplate that puts one LinkButton into each container it is given. The command name, text,
 * ID, colour and client-side script all come from the constructor.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;


public class LinkButtonColumnTemplate : ITemplate
{
    private string _columnName = string.Empty;
    private string _ID = string.Empty;
    private string _columnText = string.Empty;
    private string _clientMsg = string.Empty;
    private Color _color;

    public LinkButtonColumnTemplate(string strColName, string strID, string strText, string strClientMsg, Color cColor)
    {
        _columnName = strColName;
        _ID = strID;
        _columnText = strText;
        _clientMsg = strClientMsg;
        _color = cColor;
    }

    /// <summary>
    /// The grid calls this once for each container it builds, so every row gets its own LinkButton
    /// with the same settings. Any script in OnClientClick runs in the browser before the postback.
    /// </summary>
    void ITemplate.InstantiateIn(Control container)
    {
        LinkButton lb = new LinkButton();
        lb.CommandName = _columnName;
        lb.Text = _columnText;
        lb.ID = _ID;
        lb.ForeColor = _color;
        lb.OnClientClick = _clientMsg;
        container.Controls.Add(lb);
    }
}
