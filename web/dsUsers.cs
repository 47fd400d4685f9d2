using System.Data;

/// <summary>
/// Data set of the QUsers view; Fill adds the view's columns.
/// </summary>
public class dsUsers : DataSet
{
    public dsUsers()
    {
        DataSetName = "dsUsers";
        Tables.Add("QUsers");
    }
}
