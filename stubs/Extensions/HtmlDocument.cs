// Stand-in for the original commercial report renderer, loaded by the screen as
// System/Extensions/HtmlDocument.dll: writes the result (its title, the criteria, the column
// captions and the rows) as one HTML table under the site's Temp folder. The layout in
// Template is a blank placeholder and is not read.
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Web;

public class HtmlDocument : Ixlelin.Framework.PrintableDocument
{
    public override void Execute()
    {
        Directory.CreateDirectory(Path.Combine(APP_PATH, "Temp"));
        FileUrl = Path.Combine(APP_PATH, "Temp", UID_CODE + "_" + Guid.NewGuid().ToString("N") + ".html");
        DataSet data = WXFLite.Data;
        string title = Encode(WXFLite.Variables("Variables.ZZUID_TITLE"));
        StringBuilder html = new StringBuilder("<html><head><meta charset=utf-8><title>" + title + "</title></head><body>");
        html.Append("<h2>" + title + "</h2><p>" + Encode(WXFLite.Variables("Variables.ZZPRINT_DATE")) + " " + Encode(WXFLite.Variables("Variables.ZZDATE_TIME")) + "</p>");
        foreach (DataRow variable in data.Tables["Variables"].Select("Name LIKE 'XWhere.*' AND Value <> ''"))
        {
            html.Append("<p>" + Encode(variable["Name"].ToString().Substring(7)) + " " + Encode(variable["Value"]) + "</p>");
        }
        html.Append("<table border=1><tr>");
        foreach (DataRow column in data.Tables["Columns"].Rows)
        {
            html.Append("<th>" + Encode(column["Caption"]) + "</th>");
        }
        foreach (DataRow row in data.Tables["Rows"].Rows)
        {
            html.Append("</tr><tr>");
            foreach (object value in row.ItemArray)
            {
                html.Append("<td>" + Encode(value) + "</td>");
            }
        }
        File.WriteAllText(FileUrl, html + "</tr></table></body></html>");
    }

    private static string Encode(object value)
    {
        return HttpUtility.HtmlEncode(Convert.ToString(value));
    }
}
