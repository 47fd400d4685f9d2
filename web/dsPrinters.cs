using System.Data;

/// <summary>
/// Data set of the QPrinters view; Fill adds the view's columns.
/// </summary>
public class dsPrinters : DataSet
{
    public dsPrinters()
    {
        DataSetName = "dsPrinters";
        Tables.Add("QPrinters");
    }
}
