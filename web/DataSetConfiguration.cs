/*
 * Loads typed DataSets from OLE DB queries, using the connection string from DBConnection. The
 * simple properties each create a new DataSet and fill one query's rows into it. GetRDS builds a
 * filtered report query from lists of criteria and a report type. Status values become an IN list.
 * Printer, user, billcode, organization, company, department and group values become OR-joined
 * LIKE tests. Dates are written in the Access or SQL Server syntax chosen by IsAccess. Then one of
 * five queries is filled into dsReports.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;

public class DataSetConfiguration
{
   
    public static DataSet Printers
    {
        get
        {
            // Fill lands in the typed set's schema-defined table whenever the table name matches.
            DataSet ds = new dsPrinters();

            string sqlStmt = "SELECT * FROM QPrinters";
            // The connection is handed to the adapter closed. Fill opens it and closes it again
            // after reading.
            OleDbConnection DBConn = new OleDbConnection(DBConnection.ConnectionString);
            OleDbDataAdapter DBAdpt = new OleDbDataAdapter(sqlStmt, DBConn);
            DBAdpt.Fill(ds, "QPrinters");

            return ds;
        }
    }

    public static DataSet Users
    {
        get
        {
            // Same pattern as Printers: a fresh dsUsers on each call, filled from QUsers.
            DataSet ds = new dsUsers();

            string sqlStmt = "SELECT * FROM QUsers";
            OleDbConnection DBConn = new OleDbConnection(DBConnection.ConnectionString);
            OleDbDataAdapter DBAdpt = new OleDbDataAdapter(sqlStmt, DBConn);
            DBAdpt.Fill(ds, "QUsers");
            return ds;
        }
    }

    public static DataSet Billcodes
    {
        get
        {
            // Same pattern again, with dsBillcodes filled from QBillcodes.
            DataSet ds = new dsBillcodes();

            string sqlStmt = "SELECT * FROM QBillcodes";
            OleDbConnection DBConn = new OleDbConnection(DBConnection.ConnectionString);
            OleDbDataAdapter DBAdpt = new OleDbDataAdapter(sqlStmt, DBConn);
            DBAdpt.Fill(ds, "QBillcodes");
            return ds;
        }
    }

    public static DataSet R_Printers
    {
        get
        {
            // The four report loaders share the dsReports type, but each call creates a new set
            // and fills only its own table. The query names contain hyphens, so they need brackets
            // in SQL; the table name passed to Fill is unbracketed.
            DataSet ds = new dsReports();

            string sqlStmt = "SELECT * FROM [QR-Printers]";
            OleDbConnection DBConn = new OleDbConnection(DBConnection.ConnectionString);
            OleDbDataAdapter DBAdpt = new OleDbDataAdapter(sqlStmt, DBConn);
            DBAdpt.Fill(ds, "QR-Printers");

            return ds;
        }
    }

    public static DataSet R_Users
    {
        get
        {
            DataSet ds = new dsReports();

            string sqlStmt = "SELECT * FROM [QR-Users]";
            OleDbConnection DBConn = new OleDbConnection(DBConnection.ConnectionString);
            OleDbDataAdapter DBAdpt = new OleDbDataAdapter(sqlStmt, DBConn);
            DBAdpt.Fill(ds, "QR-Users");

            return ds;
        }
    }

    public static DataSet R_Billcodes
    {
        get
        {
            DataSet ds = new dsReports();

            string sqlStmt = "SELECT * FROM [QR-Billcodes]";
            OleDbConnection DBConn = new OleDbConnection(DBConnection.ConnectionString);
            OleDbDataAdapter DBAdpt = new OleDbDataAdapter(sqlStmt, DBConn);
            DBAdpt.Fill(ds, "QR-Billcodes");

            return ds;
        }
    }

    public static DataSet R_Pages
    {
        get
        {
            DataSet ds = new dsReports();

            string sqlStmt = "SELECT * FROM [QR-Pages]";
            OleDbConnection DBConn = new OleDbConnection(DBConnection.ConnectionString);
            OleDbDataAdapter DBAdpt = new OleDbDataAdapter(sqlStmt, DBConn);
            DBAdpt.Fill(ds, "QR-Pages");

            return ds;
        }
    }

    /// <summary>
    /// Same ".mdb" substring test as DBConnection.IsAccess. It decides the date syntax in GetRDS.
    /// </summary>
    private static bool IsAccess()
    {
        if (DBConnection.ConnectionString.Contains(".mdb"))
            return true;
        else
            return false;
    }

    /// <summary>
    /// pType picks the query: 1 reads QR-Printers, 2 reads QR-Users, 3 reads QR-Billcodes, 4 reads
    /// QR-Pages, and 5 reads the 50 most recent QR-Users rows. Only element 0 of pDateFrom and
    /// pDateTo is used. Element 0 of pBillcode, pOrganization, pCompany, pDepartment and pGroup is
    /// also read, so each of these lists must hold at least one item.
    /// </summary>
    public static DataSet GetRDS(int pType, ArrayList pStatus, ArrayList pDateFrom, ArrayList pDateTo, ArrayList pPrinter, ArrayList pUser, ArrayList pBillcode, ArrayList pOrganization, ArrayList pCompany, ArrayList pDepartment, ArrayList pGroup)
    {
        DataSet ds = new dsReports();

        string sql_status = "";
        string sql_date_from = "";
        string sql_date_to = "";
        string sql_printer = "";
        string sql_user = "";
        string sql_billcode = "";
        string sql_organization = "";
        string sql_company = "";
        string sql_department = "";
        string sql_group = "";


        for (int i = 0; i < pStatus.Count; i++)
        {
            if (sql_status.Length > 0)
                sql_status += ",";
            // Each status is quoted, with inner single quotes doubled. For example, {"A","B'C"}
            // gives 'A','B''C'.
            sql_status += "'" + pStatus[i].ToString().Replace("'", "''") + "'";
        }
        // With no statuses the list becomes '', so IN ('') only matches an empty Status.
        if(sql_status == "")
            sql_status = "''";

        for (int i = 0; i < pPrinter.Count; i++)
        {
            // This writes back into the caller's ArrayList, so after the call its '*' wildcards
            // read as '%'. For example, "HP*" becomes [P] LIKE 'HP%'.
            pPrinter[i] = pPrinter[i].ToString().Replace('*', '%');
            if (sql_printer.Length > 0)
                sql_printer += " OR ";
            // [P] is a placeholder. Each query case replaces it with the real column name,
            // [Printer] or [DestinationPrinter].
            sql_printer += "[P] LIKE '" + pPrinter[i].ToString().Replace("'", "''") + "'";
        }


        for (int i = 0; i < pUser.Count; i++)
        {
            pUser[i] = pUser[i].ToString().Replace('*', '%');
            if (sql_user.Length > 0)
                sql_user += " OR ";
            sql_user += "[U] LIKE '" + pUser[i].ToString().Replace("'", "''") + "'";
        }

        for (int i = 0; i < pBillcode.Count; i++)
        {
            pBillcode[i] = pBillcode[i].ToString().Replace('*', '%');
            if (sql_billcode.Length > 0)
                sql_billcode += " OR ";
            sql_billcode += "[B] LIKE '" + pBillcode[i].ToString().Replace("'", "''") + "'";
        }

        for (int i = 0; i < pOrganization.Count; i++)
        {
            pOrganization[i] = pOrganization[i].ToString().Replace('*', '%');
            if (sql_organization.Length > 0)
                sql_organization += " OR ";
            sql_organization += "[O] LIKE '" + pOrganization[i].ToString().Replace("'", "''") + "'";
        }

        for (int i = 0; i < pCompany.Count; i++)
        {
            pCompany[i] = pCompany[i].ToString().Replace('*', '%');
            if (sql_company.Length > 0)
                sql_company += " OR ";
            sql_company += "[C] LIKE '" + pCompany[i].ToString().Replace("'", "''") + "'";
        }

        for (int i = 0; i < pDepartment.Count; i++)
        {
            pDepartment[i] = pDepartment[i].ToString().Replace('*', '%');
            if (sql_department.Length > 0)
                sql_department += " OR ";
            sql_department += "[D] LIKE '" + pDepartment[i].ToString().Replace("'", "''") + "'";
        }

        // Group values use the [D] placeholder, the same as department. Each string is replaced on
        // its own, so the switch turns sql_group's [D] into [Group] and sql_department's into
        // [Department].
        for (int i = 0; i < pGroup.Count; i++)
        {
            pGroup[i] = pGroup[i].ToString().Replace('*', '%');
            if (sql_group.Length > 0)
                sql_group += " OR ";
            sql_group += "[D] LIKE '" + pGroup[i].ToString().Replace("'", "''") + "'";
        }

       

        if (IsAccess())
        {
            // en-US formatting pins the date digits regardless of server culture. Access needs
            // #MM/dd/yyyy HH:mm:ss#, so 3 Feb 2024 noon becomes #02/03/2024 12:00:00#.
            System.Globalization.DateTimeFormatInfo dtfi = new System.Globalization.CultureInfo("en-US", false).DateTimeFormat;
            // DateTime.Parse reads the input using the server's current culture. Only the output
            // format is fixed to en-US.
            sql_date_from = "#" + DateTime.Parse(pDateFrom[0].ToString()).ToString("MM/dd/yyyy HH:mm:ss", dtfi) + "#";
            sql_date_to = "#" + DateTime.Parse(pDateTo[0].ToString()).ToString("MM/dd/yyyy HH:mm:ss", dtfi) + "#";
        }
        else
        {
            // For SQL Server the date goes in as yyyy-MM-dd HH:mm:ss inside CONVERT, for example
            // CONVERT(DATETIME,'2024-02-03 12:00:00', 102).
            System.Globalization.DateTimeFormatInfo dtfi = new System.Globalization.CultureInfo("en-US", false).DateTimeFormat;
            sql_date_from = "CONVERT(DATETIME,'" + DateTime.Parse(pDateFrom[0].ToString()).ToString("yyyy-MM-dd HH:mm:ss", dtfi) + "', 102)";
            sql_date_to = "CONVERT(DATETIME,'" + DateTime.Parse(pDateTo[0].ToString()).ToString("yyyy-MM-dd HH:mm:ss", dtfi) + "', 102)";
        }
        
        string sqlStmt = "";
        string strTable = "";

        // The printer and user tests are always added. Each other filter is left out when its
        // element 0 is "*" or "%". The earlier loops have already turned "*" into "%", so the "%"
        // check is the one that matches. Only element 0 is checked: {"*", "X"} drops that whole
        // filter, X included.
        switch (pType)
        {
            case 1:
                // Type 1 filters on [Printer]. Types 2 to 5 filter on [DestinationPrinter]
                // instead. All of them sort by Released ascending, except type 4, which has no
                // ORDER BY.
                sqlStmt = "SELECT * FROM [QR-Printers] WHERE " +
                    "(" +
                    "([Status] IN ("+sql_status+")) AND " +
                    "([Released]>=" + sql_date_from + ") AND " +
                    "([Released]<=" + sql_date_to + ") AND " +
                    "("+sql_printer.Replace("[P]", "[Printer]")+") AND " +
                    "(" + sql_user.Replace("[U]", "[User]") + ")" +
                    (pBillcode[0].ToString() == "*" || pBillcode[0].ToString() == "%" ? "" : " AND (" + sql_billcode.Replace("[B]", "[Billcode]") + ")") +
                    (pOrganization[0].ToString() == "*" || pOrganization[0].ToString() == "%" ? "" : " AND (" + sql_organization.Replace("[O]", "[Organization]") + ")") +
                    (pCompany[0].ToString() == "*" || pCompany[0].ToString() == "%" ? "" : " AND (" + sql_company.Replace("[C]", "[Company]") + ")") +
                    (pDepartment[0].ToString() == "*" || pDepartment[0].ToString() == "%" ? "" : " AND (" + sql_department.Replace("[D]", "[Department]") + ")") +
                    (pGroup[0].ToString() == "*" || pGroup[0].ToString() == "%" ? "" : " AND (" + sql_group.Replace("[D]", "[Group]") + ")") +
                    ") ORDER BY [QR-Printers].[Released];";
                strTable = "QR-Printers";
                break;
            case 2:
                sqlStmt = "SELECT * FROM [QR-Users] WHERE " +
                    "(" +
                    "([Status] IN (" + sql_status + ")) AND " +
                    "([Released]>=" + sql_date_from + ") AND " +
                    "([Released]<=" + sql_date_to + ") AND " +
                    "(" + sql_printer.Replace("[P]", "[DestinationPrinter]") + ") AND " +
                    "(" + sql_user.Replace("[U]", "[User]") + ")" +
                    (pBillcode[0].ToString() == "*" || pBillcode[0].ToString() == "%" ? "" : " AND (" + sql_billcode.Replace("[B]", "[Billcode]") + ")") +
                    (pOrganization[0].ToString() == "*" || pOrganization[0].ToString() == "%" ? "" : " AND (" + sql_organization.Replace("[O]", "[Organization]") + ")") +
                    (pCompany[0].ToString() == "*" || pCompany[0].ToString() == "%" ? "" : " AND (" + sql_company.Replace("[C]", "[Company]") + ")") +
                    (pDepartment[0].ToString() == "*" || pDepartment[0].ToString() == "%" ? "" : " AND (" + sql_department.Replace("[D]", "[Department]") + ")") +
                    (pGroup[0].ToString() == "*" || pGroup[0].ToString() == "%" ? "" : " AND (" + sql_group.Replace("[D]", "[Group]") + ")") +
                    ") ORDER BY [QR-Users].[Released];";
                strTable = "QR-Users";
                break;
            case 3:
                sqlStmt = "SELECT * FROM [QR-Billcodes] WHERE " +
                    "(" +
                    "([Status] IN (" + sql_status + ")) AND " +
                    "([Released]>=" + sql_date_from + ") AND " +
                    "([Released]<=" + sql_date_to + ") AND " +
                    "(" + sql_printer.Replace("[P]", "[DestinationPrinter]") + ") AND " +
                    "(" + sql_user.Replace("[U]", "[User]") + ")" +
                    (pBillcode[0].ToString() == "*" || pBillcode[0].ToString() == "%" ? "" : " AND (" + sql_billcode.Replace("[B]", "[Billcode]") + ")") +
                    (pOrganization[0].ToString() == "*" || pOrganization[0].ToString() == "%" ? "" : " AND (" + sql_organization.Replace("[O]", "[Organization]") + ")") +
                    (pCompany[0].ToString() == "*" || pCompany[0].ToString() == "%" ? "" : " AND (" + sql_company.Replace("[C]", "[Company]") + ")") +
                    (pDepartment[0].ToString() == "*" || pDepartment[0].ToString() == "%" ? "" : " AND (" + sql_department.Replace("[D]", "[Department]") + ")") +
                    (pGroup[0].ToString() == "*" || pGroup[0].ToString() == "%" ? "" : " AND (" + sql_group.Replace("[D]", "[Group]") + ")") +
                    ") ORDER BY [QR-Billcodes].[Released];";
                strTable = "QR-Billcodes";
                break;
            case 4:
                // The QR-Pages query has no ORDER BY, so rows come in whatever order the database
                // returns.
                sqlStmt = "SELECT * FROM [QR-Pages] WHERE " +
                    "(" +
                    "([Status] IN (" + sql_status + ")) AND " +
                    "([Released]>=" + sql_date_from + ") AND " +
                    "([Released]<=" + sql_date_to + ") AND " +
                    "(" + sql_printer.Replace("[P]", "[DestinationPrinter]") + ") AND " +
                    "(" + sql_user.Replace("[U]", "[User]") + ")" +
                    (pBillcode[0].ToString() == "*" || pBillcode[0].ToString() == "%" ? "" : " AND (" + sql_billcode.Replace("[B]", "[Billcode]") + ")") +
                    (pOrganization[0].ToString() == "*" || pOrganization[0].ToString() == "%" ? "" : " AND (" + sql_organization.Replace("[O]", "[Organization]") + ")") +
                    (pCompany[0].ToString() == "*" || pCompany[0].ToString() == "%" ? "" : " AND (" + sql_company.Replace("[C]", "[Company]") + ")") +
                    (pDepartment[0].ToString() == "*" || pDepartment[0].ToString() == "%" ? "" : " AND (" + sql_department.Replace("[D]", "[Department]") + ")") +
                    (pGroup[0].ToString() == "*" || pGroup[0].ToString() == "%" ? "" : " AND (" + sql_group.Replace("[D]", "[Group]") + ")") +
                    ")";
                strTable = "QR-Pages";
                break;
            case 5:
                //last 50 prints:
                sqlStmt = "SELECT TOP 50 * FROM [QR-Users] WHERE " +
                    "(" +
                    "([Status] IN (" + sql_status + ")) AND " +
                    "([Released]>=" + sql_date_from + ") AND " +
                    "([Released]<=" + sql_date_to + ") AND " +
                    "(" + sql_printer.Replace("[P]", "[DestinationPrinter]") + ") AND " +
                    "(" + sql_user.Replace("[U]", "[User]") + ")" +
                    (pBillcode[0].ToString() == "*" || pBillcode[0].ToString() == "%" ? "" : " AND (" + sql_billcode.Replace("[B]", "[Billcode]") + ")") +
                    (pOrganization[0].ToString() == "*" || pOrganization[0].ToString() == "%" ? "" : " AND (" + sql_organization.Replace("[O]", "[Organization]") + ")") +
                    (pCompany[0].ToString() == "*" || pCompany[0].ToString() == "%" ? "" : " AND (" + sql_company.Replace("[C]", "[Company]") + ")") +
                    (pDepartment[0].ToString() == "*" || pDepartment[0].ToString() == "%" ? "" : " AND (" + sql_department.Replace("[D]", "[Department]") + ")") +
                    (pGroup[0].ToString() == "*" || pGroup[0].ToString() == "%" ? "" : " AND (" + sql_group.Replace("[D]", "[Group]") + ")") +
                    ") ORDER BY [Printed] DESC";
                strTable = "QR-Users";
                break;
        }
        // Any pType other than 1 to 5 leaves sqlStmt and strTable empty, and Fill then runs with
        // that empty command.
        OleDbConnection DBConn = new OleDbConnection(DBConnection.ConnectionString);
        OleDbDataAdapter DBAdpt = new OleDbDataAdapter(sqlStmt, DBConn);
        // strTable matches a table name in dsReports, so the rows land in its typed table.
        DBAdpt.Fill(ds, strTable);

        return ds;
    }
}
