// Stand-in for the Crystal Reports engine and web viewer types that Reports.aspx.cs calls.
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.WebControls;

namespace CrystalDecisions.Shared
{
    public class ParameterDiscreteValue
    {
        public object Value { get; set; }
    }

    public class ParameterValues : List<ParameterDiscreteValue>
    {
    }
}

namespace CrystalDecisions.CrystalReports.Engine
{
    using CrystalDecisions.Shared;

    public class ParameterFieldDefinition
    {
        public string Name { get; set; }
        public ParameterValues CurrentValues = new ParameterValues();

        public void ApplyCurrentValues(ParameterValues values)
        {
            CurrentValues = values;
        }
    }

    public class ParameterFieldDefinitions : IEnumerable
    {
        private readonly Dictionary<string, ParameterFieldDefinition> fields = new Dictionary<string, ParameterFieldDefinition>();
        private readonly List<ParameterFieldDefinition> order = new List<ParameterFieldDefinition>();

        public ParameterFieldDefinition this[string name]
        {
            get
            {
                ParameterFieldDefinition field;
                if (!fields.TryGetValue(name, out field))
                {
                    field = new ParameterFieldDefinition { Name = name };
                    fields.Add(name, field);
                    order.Add(field);
                }
                return field;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return order.GetEnumerator();
        }
    }

    public class DataDefinition
    {
        public ParameterFieldDefinitions ParameterFields = new ParameterFieldDefinitions();
    }

    public class ReportDocument
    {
        public string FileName;
        public DataSet DataSource;
        public DataDefinition DataDefinition = new DataDefinition();

        public void Load(string filename)
        {
            FileName = filename;
        }

        public void SetDataSource(DataSet dataSet)
        {
            DataSource = dataSet;
        }
    }
}

namespace CrystalDecisions.Web
{
    public class CrystalReportViewer : WebControl
    {
        public object ReportSource { get; set; }
    }
}
