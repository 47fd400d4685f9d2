/*
 * Builds a DataSet of four named tables whose rows are typed row classes. The constructor adds the
 * tables in a fixed order. In each table, GetRowType and NewRowFromBuilder make every row the
 * table creates, including rows that Fill loads, an instance of its own row class. The Billcodes
 * and Pages tables create their columns in their constructors and keep each DataColumn in a field,
 * while the Printers and Users tables start with no columns.
 */
using System;
using System.Data;

/// <summary>
/// Typed set of the four report views. Each table declares the columns its row class reads; Fill
/// adds any other column of the view.
/// </summary>
public partial class dsReports : DataSet
{
    public dsReports()
    {
        DataSetName = "dsReports";
        // The tables are added in this order, so Tables[0] through Tables[3] are Printers, Users,
        // Billcodes and Pages.
        Tables.Add(new _QR_PrintersDataTable());
        Tables.Add(new _QR_UsersDataTable());
        Tables.Add(new _QR_BillcodesDataTable());
        Tables.Add(new _QR_PagesDataTable());
    }

    public class _QR_PrintersDataTable : DataTable
    {
        /// <summary>
        /// The name passed to base, hyphen included, becomes TableName, and Tables["QR-Printers"]
        /// finds the table by that name.
        /// </summary>
        public _QR_PrintersDataTable() : base("QR-Printers") { }
        /// <summary>
        /// The two overrides work as a pair: GetRowType names the row class and NewRowFromBuilder
        /// builds it, so NewRow and loading both return _QR_PrintersRow.
        /// </summary>
        protected override Type GetRowType() { return typeof(_QR_PrintersRow); }
        protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new _QR_PrintersRow(builder); }
    }

    public class _QR_PrintersRow : DataRow
    {
        internal _QR_PrintersRow(DataRowBuilder rb) : base(rb) { }
    }

    public class _QR_UsersDataTable : DataTable
    {
        public _QR_UsersDataTable() : base("QR-Users") { }
        protected override Type GetRowType() { return typeof(_QR_UsersRow); }
        protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new _QR_UsersRow(builder); }
    }

    public class _QR_UsersRow : DataRow
    {
        internal _QR_UsersRow(DataRowBuilder rb) : base(rb) { }
    }

    public class _QR_BillcodesDataTable : DataTable
    {
        public DataColumn CopiesColumn, SpooledColumn, ReleasedColumn, StatusColumn, GroupColumn, PUNColumn, PBWColumn,
            PCRColumn, PCKColumn, PCPColumn, PCCColumn, PSCColumn, DepartmentColumn, OrganizationColumn, CompanyColumn;

        /// <summary>
        /// Each column gets a fixed .NET type, so loaded values must convert to int, DateTime,
        /// string or double. The returned DataColumn is kept in a field so it can be reached
        /// without a name lookup.
        /// </summary>
        public _QR_BillcodesDataTable() : base("QR-Billcodes")
        {
            CopiesColumn = Columns.Add("Copies", typeof(int));
            SpooledColumn = Columns.Add("Spooled", typeof(DateTime));
            ReleasedColumn = Columns.Add("Released", typeof(DateTime));
            StatusColumn = Columns.Add("Status", typeof(string));
            GroupColumn = Columns.Add("Group", typeof(string));
            PUNColumn = Columns.Add("PUN", typeof(double));
            PBWColumn = Columns.Add("PBW", typeof(double));
            PCRColumn = Columns.Add("PCR", typeof(double));
            PCKColumn = Columns.Add("PCK", typeof(double));
            PCPColumn = Columns.Add("PCP", typeof(double));
            PCCColumn = Columns.Add("PCC", typeof(double));
            PSCColumn = Columns.Add("PSC", typeof(double));
            DepartmentColumn = Columns.Add("Department", typeof(string));
            OrganizationColumn = Columns.Add("Organization", typeof(string));
            CompanyColumn = Columns.Add("Company", typeof(string));
        }

        protected override Type GetRowType() { return typeof(_QR_BillcodesRow); }
        protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new _QR_BillcodesRow(builder); }
    }

    public partial class _QR_BillcodesRow
    {
        private _QR_BillcodesDataTable _tableQR_Billcodes;

        internal _QR_BillcodesRow(DataRowBuilder rb) : base(rb)
        {
            // Keeps the owning table with its typed column fields. The cast holds because only
            // _QR_BillcodesDataTable.NewRowFromBuilder creates this row.
            this._tableQR_Billcodes = ((_QR_BillcodesDataTable)(this.Table));
        }
    }

    public class _QR_PagesDataTable : DataTable
    {
        public DataColumn JobIDColumn, PagesColumn, CopiesColumn, PrintedColumn, PGroupColumn, PriceColumn, PageTypeColumn,
            CostColumn, ReleasedColumn, StatusColumn, UserColumn, DestinationPrinterColumn, BillCodeColumn, PageType1Column,
            DepartmentColumn, OrganizationColumn, CompanyColumn, GroupColumn;

        /// <summary>
        /// Pages has pairs of similar columns with different types: PGroup is double while Group is
        /// string, and PageType is string while PageType1 is int.
        /// </summary>
        public _QR_PagesDataTable() : base("QR-Pages")
        {
            JobIDColumn = Columns.Add("JobID", typeof(int));
            PagesColumn = Columns.Add("Pages", typeof(int));
            CopiesColumn = Columns.Add("Copies", typeof(int));
            PrintedColumn = Columns.Add("Printed", typeof(int));
            PGroupColumn = Columns.Add("PGroup", typeof(double));
            // Price and Cost are decimal, unlike the double P columns of the Billcodes table.
            PriceColumn = Columns.Add("Price", typeof(decimal));
            PageTypeColumn = Columns.Add("PageType", typeof(string));
            CostColumn = Columns.Add("Cost", typeof(decimal));
            ReleasedColumn = Columns.Add("Released", typeof(DateTime));
            StatusColumn = Columns.Add("Status", typeof(string));
            UserColumn = Columns.Add("User", typeof(string));
            DestinationPrinterColumn = Columns.Add("DestinationPrinter", typeof(string));
            BillCodeColumn = Columns.Add("BillCode", typeof(string));
            PageType1Column = Columns.Add("PageType1", typeof(int));
            DepartmentColumn = Columns.Add("Department", typeof(string));
            OrganizationColumn = Columns.Add("Organization", typeof(string));
            CompanyColumn = Columns.Add("Company", typeof(string));
            GroupColumn = Columns.Add("Group", typeof(string));
        }

        protected override Type GetRowType() { return typeof(_QR_PagesRow); }
        protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new _QR_PagesRow(builder); }
    }
}
