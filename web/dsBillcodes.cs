using System.Data;

/// <summary>
/// Data set of the QBillcodes view; Fill adds the view's columns.
/// </summary>
public class dsBillcodes : DataSet
{
    public dsBillcodes()
    {
        DataSetName = "dsBillcodes";
        Tables.Add("QBillcodes");
    }
}
