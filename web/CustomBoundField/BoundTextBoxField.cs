/*
 * A bound column for data-bound grids and detail views that puts extra TextBox settings (text
 * mode, columns, rows, wrap) on the TextBox used for editing. The four properties keep their
 * values in the field's ViewState, so the values survive postbacks. Each getter falls back to a
 * default when its key has never been set. OnDataBindField applies the settings at each binding,
 * after the base class has filled in the value.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CustomBoundField
{
    public class BoundTextBoxField : BoundField
    {
        /// <summary>
        /// When the key is unset this returns SingleLine, so the TextBox keeps its usual one-line
        /// form.
        /// </summary>
        public TextBoxMode TextMode
        {
            get
            {
                TextBoxMode _textMode = TextBoxMode.SingleLine;
                if (this.ViewState["TextMode"] != null)
                {
                    _textMode = (TextBoxMode)this.ViewState["TextMode"];
                }
                return _textMode;
            }
            set
            {
                this.ViewState["TextMode"] = value;
            }
        }

        /// <summary>
        /// When the key is unset this returns 0, the same as the TextBox's own default for Columns.
        /// A value of 0 leaves the width to the browser.
        /// </summary>
        public int Columns
        {
            get
            {
                int _columns = 0;
                if (this.ViewState["Columns"] != null)
                {
                    _columns = (int)this.ViewState["Columns"];
                }
                return _columns;
            }
            set
            {
                this.ViewState["Columns"] = value;
            }
        }
        
        /// <summary>
        /// Like Columns, this returns 0 when unset. Rows only matters when TextMode is MultiLine.
        /// </summary>
        public int Rows
        {
            get
            {
                int _rows = 0;
                if (this.ViewState["Rows"] != null)
                {
                    _rows = (int)this.ViewState["Rows"];
                }
                return _rows;
            }
            set
            {
                this.ViewState["Rows"] = value;
            }
        }

        /// <summary>
        /// When the key is unset this returns true, the same as the TextBox's own Wrap default.
        /// </summary>
        public bool Wrap
        {
            get
            {
                bool _wrap = true;
                if (this.ViewState["Wrap"] != null)
                {
                    _wrap = (bool)this.ViewState["Wrap"];
                }
                return _wrap;
            }
            set
            {
                this.ViewState["Wrap"] = value;
            }
        }

        protected override void OnDataBindField(object sender, EventArgs e)
        {
            // The base call runs first, so the bound value is already in place before the display
            // settings are copied over.
            base.OnDataBindField(sender, e);
            Control ctrl = (Control)sender;
            // Mono raises the binding on the DataControlFieldCell that holds the edit TextBox, not on the TextBox.
            if (ctrl is DataControlFieldCell && ctrl.Controls.Count > 0)
                ctrl = ctrl.Controls[0];

            // In read-only display the sender is not a TextBox, so the settings are only applied
            // to the edit control.
            if (ctrl is TextBox)
            {
                TextBox txt = (TextBox)ctrl;
                txt.TextMode = TextMode;
                txt.Columns = Columns;
                txt.Rows = Rows;
                txt.Wrap = Wrap;
            }
        }
    }
}
