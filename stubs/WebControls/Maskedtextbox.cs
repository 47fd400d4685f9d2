// Stand-in for the Extendedtextbox.Maskedtextbox web control (a TextBox with an input mask).
using System.Web.UI.WebControls;

namespace Extendedtextbox
{
    public class Maskedtextbox : TextBox
    {
    }
}
