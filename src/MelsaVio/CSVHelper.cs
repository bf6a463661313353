using System.Text;

namespace MelsaVio
{
    public static class CSVHelper
    {
        /// <summary>
        /// The list view as CSV text: a header line with the column names, then one line per
        /// item. With writeFile the text is also written to filePath.
        /// </summary>
        public static string ListViewToCSV(ListView listView, string filePath, bool writeFile)
        {
            var sb = new StringBuilder();
            sb.AppendLine(string.Join(",", listView.Columns.Cast<ColumnHeader>().Select(c => Escape(c.Text))));
            foreach (ListViewItem item in listView.Items)
            {
                var fields = new List<string>();
                for (int i = 0; i < listView.Columns.Count; i++)
                {
                    fields.Add(Escape(i < item.SubItems.Count ? item.SubItems[i].Text : ""));
                }
                sb.AppendLine(string.Join(",", fields));
            }

            var csv = sb.ToString();
            if (writeFile)
                File.WriteAllText(filePath, csv);
            return csv;
        }

        /// <summary>
        /// Quotes a field that holds a comma, quote or line break, doubling its quotes.
        /// </summary>
        static string Escape(string field)
        {
            if (field.IndexOfAny(new[] { ',', '"', '\n', '\r' }) < 0)
                return field;
            return "\"" + field.Replace("\"", "\"\"") + "\"";
        }
    }
}
