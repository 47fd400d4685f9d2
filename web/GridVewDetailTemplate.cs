using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// A details view template that places one TextBox with the given ID and text into its cell.
/// </summary>
public class GridVewDetailTemplate : ITemplate
{
    private string _text = string.Empty;
    private string _ID = string.Empty;
    private bool _readOnly;

    public GridVewDetailTemplate(string strText, string strID, bool bReadOnly)
    {
        _text = strText;
        _ID = strID;
        _readOnly = bReadOnly;
    }

    void ITemplate.InstantiateIn(Control container)
    {
        TextBox tb = new TextBox();
        tb.ID = _ID;
        tb.Text = _text;
        tb.ReadOnly = _readOnly;
        container.Controls.Add(tb);
    }
}
