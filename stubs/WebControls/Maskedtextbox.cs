// Stand-in for the Extendedtextbox.Maskedtextbox web control (a TextBox with an input mask).
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Extendedtextbox
{
    public class Maskedtextbox : TextBox
    {
        bool unchecked_;   // set while the TextBox itself reads Text to render it or to take the posted value

        // The mask: a regular expression the whole text must match (empty text too).
        public string Mask
        {
            get { return (string)ViewState["Mask"] ?? ""; }
            set { ViewState["Mask"] = value; }
        }

        // The message of the ArgumentException that Text throws when the text doesn't fit the mask.
        public string MaskMessage
        {
            get { return (string)ViewState["MaskMessage"] ?? (ID + " does not fit its mask."); }
            set { ViewState["MaskMessage"] = value; }
        }

        public override string Text
        {
            get
            {
                string text = base.Text;
                if (!unchecked_ && Mask != "" && !Regex.IsMatch(text, "^(?:" + Mask + ")$"))
                    throw new ArgumentException(MaskMessage);
                return text;
            }
            set { base.Text = value; }
        }

        protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            unchecked_ = true;
            try { return base.LoadPostData(postDataKey, postCollection); }
            finally { unchecked_ = false; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            unchecked_ = true;
            if (Mask != "") { Attributes["pattern"] = Mask; Attributes["title"] = MaskMessage; }   // the mask for the browser too
            try { base.Render(writer); }
            finally { unchecked_ = false; }
        }
    }
}
