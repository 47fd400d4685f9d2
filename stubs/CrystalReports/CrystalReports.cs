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

        /// <summary>
        /// Only records the path: the real ReportDocument.Load opens the report file and throws
        /// when it cannot, while here any path, even a missing one, is accepted.
        /// </summary>
        public void Load(string filename)
        {
            FileName = filename;
        }

        public void SetDataSource(DataSet dataSet)
        {
            DataSource = dataSet;
        }

        // Releases the report's engine job and temporary files; the stand-in holds none.
        public void Close()
        {
        }
    }
}

namespace CrystalDecisions.Web
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Web.UI;
    using CrystalDecisions.CrystalReports.Engine;
    using CrystalDecisions.Shared;

    // Shows the report it is given: its file name, its parameter values and the rows of its data set as a table.
    public class CrystalReportViewer : WebControl
    {
        public object ReportSource { get; set; }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            // A ReportSource that is not a ReportDocument, such as a report file path, which the
            // real viewer accepts, renders as an empty div here.
            ReportDocument rep = ReportSource as ReportDocument;
            if (rep == null) return;
            writer.Write("<h3 class=\"report-name\">" + Enc(Path.GetFileName((rep.FileName ?? "").Replace('\\', '/'))) + "</h3>");
            writer.Write("<table class=\"report-parameters\">");
            foreach (ParameterFieldDefinition p in rep.DataDefinition.ParameterFields)
            {
                List<string> values = new List<string>();
                foreach (ParameterDiscreteValue v in p.CurrentValues) values.Add(Text(v.Value));
                writer.Write("<tr><th>" + Enc(p.Name) + "</th><td>" + Enc(string.Join("; ", values)) + "</td></tr>");
            }
            writer.Write("</table>");
            int rows = 0;
            foreach (DataTable t in rep.DataSource == null ? new DataTable[0] : (IEnumerable)rep.DataSource.Tables)
            {
                if (t.Rows.Count == 0) continue;
                rows += t.Rows.Count;
                writer.Write("<table class=\"report-rows\" title=\"" + Enc(t.TableName) + "\"><tr>");
                foreach (DataColumn c in t.Columns) writer.Write("<th>" + Enc(c.ColumnName) + "</th>");
                writer.Write("</tr>");
                foreach (DataRow r in t.Rows)
                {
                    writer.Write("<tr>");
                    foreach (object v in r.ItemArray) writer.Write("<td>" + Enc(Text(v)) + "</td>");
                    writer.Write("</tr>");
                }
                writer.Write("</table>");
            }
            if (rows == 0) writer.Write("<p>No rows.</p>");
        }

        static string Text(object v)
        {
            if (v is DateTime) return ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        static string Enc(string s) { return System.Web.HttpUtility.HtmlEncode(s); }
    }
}
