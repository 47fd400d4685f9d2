#pragma warning disable 1591

public partial class dsReports {
    
    
    /// <summary>
    ///Represents strongly named DataRow class.
    ///</summary>
    public partial class _QR_BillcodesRow : System.Data.DataRow {

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsCopiesNull() {
            return this.IsNull(this._tableQR_Billcodes.CopiesColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetCopiesNull() {
            this[this._tableQR_Billcodes.CopiesColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsSpooledNull() {
            return this.IsNull(this._tableQR_Billcodes.SpooledColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetSpooledNull() {
            this[this._tableQR_Billcodes.SpooledColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsReleasedNull() {
            return this.IsNull(this._tableQR_Billcodes.ReleasedColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetReleasedNull() {
            this[this._tableQR_Billcodes.ReleasedColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsStatusNull() {
            return this.IsNull(this._tableQR_Billcodes.StatusColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetStatusNull() {
            this[this._tableQR_Billcodes.StatusColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsGroupNull() {
            return this.IsNull(this._tableQR_Billcodes.GroupColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetGroupNull() {
            this[this._tableQR_Billcodes.GroupColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsPUNNull() {
            return this.IsNull(this._tableQR_Billcodes.PUNColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetPUNNull() {
            this[this._tableQR_Billcodes.PUNColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsPBWNull() {
            return this.IsNull(this._tableQR_Billcodes.PBWColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetPBWNull() {
            this[this._tableQR_Billcodes.PBWColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsPCRNull() {
            return this.IsNull(this._tableQR_Billcodes.PCRColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetPCRNull() {
            this[this._tableQR_Billcodes.PCRColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsPCKNull() {
            return this.IsNull(this._tableQR_Billcodes.PCKColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetPCKNull() {
            this[this._tableQR_Billcodes.PCKColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsPCPNull() {
            return this.IsNull(this._tableQR_Billcodes.PCPColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetPCPNull() {
            this[this._tableQR_Billcodes.PCPColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsPCCNull() {
            return this.IsNull(this._tableQR_Billcodes.PCCColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetPCCNull() {
            this[this._tableQR_Billcodes.PCCColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsPSCNull() {
            return this.IsNull(this._tableQR_Billcodes.PSCColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetPSCNull() {
            this[this._tableQR_Billcodes.PSCColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsDepartmentNull() {
            return this.IsNull(this._tableQR_Billcodes.DepartmentColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetDepartmentNull() {
            this[this._tableQR_Billcodes.DepartmentColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsOrganizationNull() {
            return this.IsNull(this._tableQR_Billcodes.OrganizationColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetOrganizationNull() {
            this[this._tableQR_Billcodes.OrganizationColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsCompanyNull() {
            return this.IsNull(this._tableQR_Billcodes.CompanyColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetCompanyNull() {
            this[this._tableQR_Billcodes.CompanyColumn] = global::System.Convert.DBNull;
        }
    }
    
    /// <summary>
    ///Represents strongly named DataRow class.
    ///</summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
    public class _QR_PagesRow : System.Data.DataRow {
        
        private _QR_PagesDataTable _tableQR_Pages;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal _QR_PagesRow(global::System.Data.DataRowBuilder rb) : 
                base(rb) {
            this._tableQR_Pages = ((_QR_PagesDataTable)(this.Table));
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public int JobID {
            get {
                try {
                    return ((int)(this[this._tableQR_Pages.JobIDColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'JobID\' in table \'QR-Pages\' is DBNull.", e);
                }
            }
            set {
                this[this._tableQR_Pages.JobIDColumn] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public int Pages {
            get {
                try {
                    return ((int)(this[this._tableQR_Pages.PagesColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'Pages\' in table \'QR-Pages\' is DBNull.", e);
                }
            }
            set {
                this[this._tableQR_Pages.PagesColumn] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public int Copies {
            get {
                try {
                    return ((int)(this[this._tableQR_Pages.CopiesColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'Copies\' in table \'QR-Pages\' is DBNull.", e);
                }
            }
            set {
                this[this._tableQR_Pages.CopiesColumn] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public int Printed {
            get {
                try {
                    return ((int)(this[this._tableQR_Pages.PrintedColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'Printed\' in table \'QR-Pages\' is DBNull.", e);
                }
            }
            set {
                this[this._tableQR_Pages.PrintedColumn] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double PGroup {
            get {
                try {
                    return ((double)(this[this._tableQR_Pages.PGroupColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'PGroup\' in table \'QR-Pages\' is DBNull.", e);
                }
            }
            set {
                this[this._tableQR_Pages.PGroupColumn] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public decimal Price {
            get {
                try {
                    return ((decimal)(this[this._tableQR_Pages.PriceColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'Price\' in table \'QR-Pages\' is DBNull.", e);
                }
            }
            set {
                this[this._tableQR_Pages.PriceColumn] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string PageType {
            get {
                try {
                    return ((string)(this[this._tableQR_Pages.PageTypeColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'PageType\' in table \'QR-Pages\' is DBNull.", e);
                }
            }
            set {
                this[this._tableQR_Pages.PageTypeColumn] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public decimal Cost {
            get {
                try {
                    return ((decimal)(this[this._tableQR_Pages.CostColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'Cost\' in table \'QR-Pages\' is DBNull.", e);
                }
            }
            set {
                this[this._tableQR_Pages.CostColumn] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public System.DateTime Released {
            get {
                try {
                    return ((global::System.DateTime)(this[this._tableQR_Pages.ReleasedColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'Released\' in table \'QR-Pages\' is DBNull.", e);
                }
            }
            set {
                this[this._tableQR_Pages.ReleasedColumn] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string Status {
            get {
                try {
                    return ((string)(this[this._tableQR_Pages.StatusColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'Status\' in table \'QR-Pages\' is DBNull.", e);
                }
            }
            set {
                this[this._tableQR_Pages.StatusColumn] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string User {
            get {
                try {
                    return ((string)(this[this._tableQR_Pages.UserColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'User\' in table \'QR-Pages\' is DBNull.", e);
                }
            }
            set {
                this[this._tableQR_Pages.UserColumn] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string DestinationPrinter {
            get {
                try {
                    return ((string)(this[this._tableQR_Pages.DestinationPrinterColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'DestinationPrinter\' in table \'QR-Pages\' is DBNull.", e);
                }
            }
            set {
                this[this._tableQR_Pages.DestinationPrinterColumn] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string BillCode {
            get {
                try {
                    return ((string)(this[this._tableQR_Pages.BillCodeColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'BillCode\' in table \'QR-Pages\' is DBNull.", e);
                }
            }
            set {
                this[this._tableQR_Pages.BillCodeColumn] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public int PageType1 {
            get {
                try {
                    return ((int)(this[this._tableQR_Pages.PageType1Column]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'PageType1\' in table \'QR-Pages\' is DBNull.", e);
                }
            }
            set {
                this[this._tableQR_Pages.PageType1Column] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string Department {
            get {
                try {
                    return ((string)(this[this._tableQR_Pages.DepartmentColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'Department\' in table \'QR-Pages\' is DBNull.", e);
                }
            }
            set {
                this[this._tableQR_Pages.DepartmentColumn] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string Organization {
            get {
                try {
                    return ((string)(this[this._tableQR_Pages.OrganizationColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'Organization\' in table \'QR-Pages\' is DBNull.", e);
                }
            }
            set {
                this[this._tableQR_Pages.OrganizationColumn] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string Company {
            get {
                try {
                    return ((string)(this[this._tableQR_Pages.CompanyColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'Company\' in table \'QR-Pages\' is DBNull.", e);
                }
            }
            set {
                this[this._tableQR_Pages.CompanyColumn] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string Group {
            get {
                try {
                    return ((string)(this[this._tableQR_Pages.GroupColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'Group\' in table \'QR-Pages\' is DBNull.", e);
                }
            }
            set {
                this[this._tableQR_Pages.GroupColumn] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsJobIDNull() {
            return this.IsNull(this._tableQR_Pages.JobIDColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetJobIDNull() {
            this[this._tableQR_Pages.JobIDColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsPagesNull() {
            return this.IsNull(this._tableQR_Pages.PagesColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetPagesNull() {
            this[this._tableQR_Pages.PagesColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsCopiesNull() {
            return this.IsNull(this._tableQR_Pages.CopiesColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetCopiesNull() {
            this[this._tableQR_Pages.CopiesColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsPrintedNull() {
            return this.IsNull(this._tableQR_Pages.PrintedColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetPrintedNull() {
            this[this._tableQR_Pages.PrintedColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsPGroupNull() {
            return this.IsNull(this._tableQR_Pages.PGroupColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetPGroupNull() {
            this[this._tableQR_Pages.PGroupColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsPriceNull() {
            return this.IsNull(this._tableQR_Pages.PriceColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetPriceNull() {
            this[this._tableQR_Pages.PriceColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsPageTypeNull() {
            return this.IsNull(this._tableQR_Pages.PageTypeColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetPageTypeNull() {
            this[this._tableQR_Pages.PageTypeColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsCostNull() {
            return this.IsNull(this._tableQR_Pages.CostColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetCostNull() {
            this[this._tableQR_Pages.CostColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsReleasedNull() {
            return this.IsNull(this._tableQR_Pages.ReleasedColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetReleasedNull() {
            this[this._tableQR_Pages.ReleasedColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsStatusNull() {
            return this.IsNull(this._tableQR_Pages.StatusColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetStatusNull() {
            this[this._tableQR_Pages.StatusColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsUserNull() {
            return this.IsNull(this._tableQR_Pages.UserColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetUserNull() {
            this[this._tableQR_Pages.UserColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsDestinationPrinterNull() {
            return this.IsNull(this._tableQR_Pages.DestinationPrinterColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetDestinationPrinterNull() {
            this[this._tableQR_Pages.DestinationPrinterColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsBillCodeNull() {
            return this.IsNull(this._tableQR_Pages.BillCodeColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetBillCodeNull() {
            this[this._tableQR_Pages.BillCodeColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsPageType1Null() {
            return this.IsNull(this._tableQR_Pages.PageType1Column);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetPageType1Null() {
            this[this._tableQR_Pages.PageType1Column] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsDepartmentNull() {
            return this.IsNull(this._tableQR_Pages.DepartmentColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetDepartmentNull() {
            this[this._tableQR_Pages.DepartmentColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsOrganizationNull() {
            return this.IsNull(this._tableQR_Pages.OrganizationColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetOrganizationNull() {
            this[this._tableQR_Pages.OrganizationColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsCompanyNull() {
            return this.IsNull(this._tableQR_Pages.CompanyColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetCompanyNull() {
            this[this._tableQR_Pages.CompanyColumn] = global::System.Convert.DBNull;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsGroupNull() {
            return this.IsNull(this._tableQR_Pages.GroupColumn);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetGroupNull() {
            this[this._tableQR_Pages.GroupColumn] = global::System.Convert.DBNull;
        }
    }
    
    /// <summary>
    ///Row event argument class
    ///</summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
    public class _QR_BillcodesRowChangeEvent : global::System.EventArgs {
        
        private _QR_BillcodesRow eventRow;

        private global::System.Data.DataRowAction eventAction;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public _QR_BillcodesRowChangeEvent(_QR_BillcodesRow row, global::System.Data.DataRowAction action) {
            this.eventRow = row;
            this.eventAction = action;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public _QR_BillcodesRow Row {
            get {
                return this.eventRow;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Data.DataRowAction Action {
            get {
                return this.eventAction;
            }
        }
    }

    /// <summary>
    ///Row event argument class
    ///</summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
    public class _QR_PagesRowChangeEvent : global::System.EventArgs {
        
        private _QR_PagesRow eventRow;

        private global::System.Data.DataRowAction eventAction;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public _QR_PagesRowChangeEvent(_QR_PagesRow row, global::System.Data.DataRowAction action) {
            this.eventRow = row;
            this.eventAction = action;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public _QR_PagesRow Row {
            get {
                return this.eventRow;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Data.DataRowAction Action {
            get {
                return this.eventAction;
            }
        }
    }

    /// <summary>
    ///Row event argument class
    ///</summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
    public class _QR_PrintersRowChangeEvent : global::System.EventArgs {
        
        private _QR_PrintersRow eventRow;

        private global::System.Data.DataRowAction eventAction;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public _QR_PrintersRowChangeEvent(_QR_PrintersRow row, global::System.Data.DataRowAction action) {
            this.eventRow = row;
            this.eventAction = action;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public _QR_PrintersRow Row {
            get {
                return this.eventRow;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Data.DataRowAction Action {
            get {
                return this.eventAction;
            }
        }
    }
    
    /// <summary>
    ///Row event argument class
    ///</summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
    public class _QR_UsersRowChangeEvent : global::System.EventArgs {
        
        private _QR_UsersRow eventRow;

        private global::System.Data.DataRowAction eventAction;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public _QR_UsersRowChangeEvent(_QR_UsersRow row, global::System.Data.DataRowAction action) {
            this.eventRow = row;
            this.eventAction = action;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public _QR_UsersRow Row {
            get {
                return this.eventRow;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Data.DataRowAction Action {
            get {
                return this.eventAction;
            }
        }
    }

    public delegate void _QR_BillcodesRowChangeEventHandler(object sender, _QR_BillcodesRowChangeEvent e);

    public delegate void _QR_PagesRowChangeEventHandler(object sender, _QR_PagesRowChangeEvent e);

    public delegate void _QR_PrintersRowChangeEventHandler(object sender, _QR_PrintersRowChangeEvent e);

    public delegate void _QR_UsersRowChangeEventHandler(object sender, _QR_UsersRowChangeEvent e);
}

#pragma warning restore 1591
