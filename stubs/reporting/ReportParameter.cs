// Stand-in for Microsoft.Reporting.WinForms.ReportParameter (ReportViewer): a named single-valued report parameter.
namespace Microsoft.Reporting.WinForms
{
    public class ReportParameter
    {
        internal string Name;
        internal string Value;

        public ReportParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
