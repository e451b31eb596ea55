// Stand-in for the maker's framework (Ixlelin.Framework.UI): the page state, the window, the
// toolbar, the search form and its inputs, the result grid, the document viewer, and the
// handler behind UPl/PrintableDocument.ashx. The lookup screens and RefreshData that the inputs
// call belong to the host's other screens: they are rendered here, not rebuilt.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using Dot.StreamObject;
using Ixlelin.Framework.Business;
using Ixlelin.Framework.Util;

namespace Ixlelin.Framework.UI
{
    internal static class Html
    {
        internal static string Encode(object value)
        {
            return HttpUtility.HtmlAttributeEncode(Convert.ToString(value));
        }

        internal static string Button(string id, string caption, string script)
        {
            return "<button type=button id='" + Encode(id) + "' onclick=\"" + Encode(script) + "\">" + Encode(caption) + "</button>";
        }

        /// <summary>Sets ZZEventStatus and posts the form back to the screen.</summary>
        internal static string Submit(string eventStatus)
        {
            return "frmGlobal.ZZEventStatus.value='" + eventStatus + "';frmGlobal.submit();";
        }
    }

    /// <summary>The page state carried between requests as hidden fields.</summary>
    public class XStatus
    {
        private readonly Dictionary<string, string> _Values = new Dictionary<string, string>();

        public void OnInit(HttpContext context)
        {
            foreach (string name in new[] { "ZZLiveBlock", "ZZEventStatus", "ZZEventArgs", "ZZVIEW_STATUS_CODE", "LOGON_LANG" })
            {
                _Values[name] = context.Request[name] ?? "";
            }
        }

        public string this[string name]
        {
            get { return _Values.TryGetValue(name, out string value) ? value : ""; }
            set { _Values[name] = value ?? ""; }
        }

        public void CodeBlock(TextWriter writer)
        {
            foreach (KeyValuePair<string, string> value in _Values)
            {
                writer.Write("<input type=hidden name='" + value.Key + "' value='" + Html.Encode(value.Value) + "'>");
            }
        }
    }

    /// <summary>The whole page: one form posting back to the same URL.</summary>
    public class Window
    {
        private WebPanels _Panels;
        private WebBTNS _ToolBar;
        private WebCells _Cells;
        private XForm _Form;
        private string _Message = "";

        public string ZZLiveBlock { get; set; }
        public string DbName { get; set; }
        public StreamContext Trans { get; set; }
        public string VIEW_STATUS_CODE { get; set; }
        public XStatus WindowsStatus { get; set; }
        public string UID_CODE { get; set; }
        public string LOGON_LANG { get; set; }
        public string APP_PATH { get; set; }
        public string Template { get; set; }
        public string Java_Script { get; set; } = "";

        public void AddPanels(WebPanels panels) { _Panels = panels; }
        public void AddToolBar(WebBTNS buttons) { _ToolBar = buttons; }
        public void AddWxfPanel(WebCells cells) { _Cells = cells; }
        public void AddWebForm(XForm form) { _Form = form; }
        public void MessageBox(string message) { _Message = message; }
        public void OnInit(HttpContext context) { }

        public void Render(HtmlTextWriter writer)
        {
            string title = Html.Encode(_Panels?.Title ?? UID_CODE);
            writer.Write("<!DOCTYPE html><html><head><meta charset=utf-8><title>" + title + "</title><script src='../js/Ixlelin.js'></script></head><body>");
            writer.Write("<form name=frmGlobal id=frmGlobal method=post>");
            WindowsStatus?.CodeBlock(writer);
            writer.Write("<h2>" + title + "</h2>");
            if (_ToolBar != null)
            {
                writer.Write("<div class=toolbar>" + string.Concat(_ToolBar.Buttons) + "</div>");
            }
            if (_Message != "")
            {
                writer.Write("<div class=message>" + Html.Encode(_Message) + "</div>");
            }
            _Form?.Render(writer);
            writer.Write(_Cells?.Markup ?? "");
            writer.Write("</form>");
            CodeBlock(writer);
            writer.Write("</body></html>");
        }

        public void CodeBlock(TextWriter writer)
        {
            if (Java_Script != "")
            {
                writer.Write("<script>" + Java_Script + "</script>");
            }
        }
    }

    /// <summary>The screen's panel, titled by the caption lbl_UID_CODE.</summary>
    public class dbTab
    {
        public string ZZLiveBlock { get; set; }
        public StreamContext Trans { get; set; }
        public string LOGON_LANG { get; set; }
        public string UID_CODE { get; set; }
        public WebPanels Panels { get; private set; }

        public void Create()
        {
            ZZCaptions captions = new ZZCaptions { ZZLiveBlock = ZZLiveBlock, DbName = Trans.DbName, LOGON_LANG = LOGON_LANG };
            Panels = new WebPanels();
            Panels.Title = captions.Caption(UID_CODE, "lbl_" + UID_CODE);
        }
    }

    public class WebPanels
    {
        internal string Title;
    }

    /// <summary>The buttons of BTNS_CODE QUERY: search and cancel, and preview when ODTP_STATUS_CODE is PRN.</summary>
    public class dbToolbar
    {
        public string ZZLiveBlock { get; set; }
        public string LOGON_LANG { get; set; }
        public string BTNS_CODE { get; set; }
        public string UID_CODE { get; set; }
        public StreamContext Trans { get; set; }
        public string ODTP_STATUS_CODE { get; set; }
        public WebBTNS XWebBTNS { get; private set; }

        public void Process()
        {
            ZZCaptions captions = new ZZCaptions { ZZLiveBlock = ZZLiveBlock, DbName = Trans.DbName, LOGON_LANG = LOGON_LANG };
            XWebBTNS = new WebBTNS();
            if (BTNS_CODE == "QUERY")
            {
                foreach (string eventStatus in ODTP_STATUS_CODE == "PRN" ? new[] { "SEARCH", "CANCEL", "PREVIEW" } : new[] { "SEARCH", "CANCEL" })
                {
                    XWebBTNS.Buttons.Add(Html.Button("btn_" + eventStatus, captions.Caption(UID_CODE, "lbl_" + eventStatus), Html.Submit(eventStatus)));
                }
            }
        }
    }

    public class WebBTNS
    {
        internal readonly List<string> Buttons = new List<string>();
    }

    /// <summary>The search form: controls in Index order, a new table row at NEW_LINE, cells spanning COLSPAN.</summary>
    public class XForm
    {
        private readonly List<WebObject> _Objects = new List<WebObject>();
        private readonly List<WebObject> _AuthObjects = new List<WebObject>();
        private readonly List<string> _Functions = new List<string>();

        public string ZZLiveBlock { get; set; }
        public StreamContext Trans { get; set; }
        public string UID_CODE { get; set; }
        public string LOGON_LANG { get; set; }

        public void AddObject(WebObject control) { _Objects.Add(control); }
        public void AuthObject(WebObject control) { _AuthObjects.Add(control); }

        /// <summary>A button with Caption that runs XEVENT_CODE.</summary>
        public void AddXFuns(VContexts function)
        {
            _Functions.Add(Html.Button(function.getValue("BUTTON_ID"), function.getValue("Caption"), function.getValue("XEVENT_CODE")));
        }

        internal void Render(TextWriter writer)
        {
            foreach (WebObject control in _AuthObjects)
            {
                writer.Write("<div>" + Html.Encode(control.Caption) + " ");
                control.Render(writer);
                writer.Write("</div>");
            }
            writer.Write("<table class=form><tr>");
            bool first = true;
            foreach (WebObject control in _Objects.Where(o => !(o is WebHideBox)).OrderBy(o => o.Index))
            {
                if (control.NEW_LINE && !first)
                {
                    writer.Write("</tr><tr>");
                }
                first = false;
                writer.Write("<th><label for='" + control.Name + "'>" + Html.Encode(control.Caption) + "</label></th><td colspan=" + control.COLSPAN + ">");
                control.Render(writer);
                writer.Write("</td>");
            }
            writer.Write("</tr></table>");
            foreach (WebObject control in _Objects.OfType<WebHideBox>())
            {
                control.Render(writer);
            }
            writer.Write(string.Concat(_Functions));
        }
    }

    /// <summary>One input of the search form, named Name. Text, when not set, is the value posted under Name.</summary>
    public abstract class WebObject
    {
        private string _Text;

        public string Name { get; set; }
        public string Caption { get; set; }
        public string Text { get { return _Text ?? ZZGeneral.XRequest(Name); } set { _Text = value; } }
        public int Length { get; set; }
        public int Height { get; set; }
        public int Decimal_Point { get; set; }
        public string STATUS_CODE { get; set; }
        public bool Compulsory { get; set; }
        public int COLSPAN { get; set; }
        public int ROWSPAN { get; set; }
        public bool NEW_LINE { get; set; }
        public bool NEW_CELL { get; set; }
        public bool LINE_REVEAL { get; set; }
        public int Index { get; set; }

        internal abstract void Render(TextWriter writer);

        protected string Input(string type, string attributes)
        {
            return "<input type=" + type + " name='" + Name + "' id='" + Name + "' value='" + Html.Encode(Text) + "'" + attributes + ">";
        }
    }

    public class WebTextBox : WebObject
    {
        public WebBrowser Browser { get; set; }
        public string OnBlurEvents { get; set; }
        public string UGET_CODE { get; set; }

        internal override void Render(TextWriter writer)
        {
            writer.Write(Input("text", " size=" + Length + (OnBlurEvents == null ? "" : " onblur=\"" + Html.Encode(OnBlurEvents) + "\"")));
            if (Browser != null)
            {
                writer.Write(Html.Button(Name + "_Brw", "...", "window.open('ZZBrowser.ashx?UGET_CODE=" + Browser.UGET_CODE + "&Data_Viewer=" + Browser.Data_Viewer + "&ACTIVE_FIELD=" + Browser.ACTIVE_FIELD + "&Txt_FIELD=" + Name + "')"));
            }
        }
    }

    /// <summary>The lookup button beside a text box; it opens the host's lookup screen UGET_CODE.</summary>
    public class WebBrowser
    {
        public string UGET_CODE { get; set; }
        public string Data_Viewer { get; set; }
        public string ACTIVE_FIELD { get; set; }
    }

    public class WebDigitBox : WebObject
    {
        internal override void Render(TextWriter writer)
        {
            writer.Write(Input("number", " step=any size=" + Length));
        }
    }

    public class WebDateBox : WebObject
    {
        internal override void Render(TextWriter writer)
        {
            writer.Write(Input("date", ""));
        }
    }

    public class WebCheckBox : WebObject
    {
        internal override void Render(TextWriter writer)
        {
            writer.Write("<input type=checkbox name='" + Name + "' id='" + Name + "' value=1" + (Text == "1" ? " checked>" : ">"));
        }
    }

    public class WebOption : WebObject
    {
        public Dictionary<string, string> Option { get; set; } = new Dictionary<string, string>();

        internal override void Render(TextWriter writer)
        {
            writer.Write("<select name='" + Name + "' id='" + Name + "'>");
            foreach (KeyValuePair<string, string> option in Option)
            {
                writer.Write("<option value='" + Html.Encode(option.Key) + "'" + (option.Key == Text ? " selected>" : ">") + Html.Encode(option.Value) + "</option>");
            }
            writer.Write("</select>");
        }
    }

    public class WebHideBox : WebObject
    {
        internal override void Render(TextWriter writer)
        {
            writer.Write(Input("hidden", ""));
        }
    }

    public class WebCaption : WebObject
    {
        internal override void Render(TextWriter writer)
        {
            writer.Write("<span id='" + Name + "'>" + Html.Encode(Text) + "</span>");
        }
    }

    public class WebTR
    {
    }

    /// <summary>The result grid: the captions of the declared columns, then the rows, PageSize a page.</summary>
    public class WebCells
    {
        internal string Markup = "";

        public string Name { get; set; }
        public Wxf WXFLite { get; set; }
        public string LOGON_LANG { get; set; }
        public bool CHECKBOX { get; set; }
        public string LOGON_CACHE { get; set; }
        public bool Wxf_LLViewer { get; set; }
        public bool PickUp { get; set; }
        public StreamContext Trans { get; set; }
        public string ZZLiveBlock { get; set; }
        public bool AsyncWxfPage { get; set; }
        public string OperationMode { get; set; }
        public int PageSize { get; set; }
        public string DbName { get; set; }
        public string STATUS_CODE { get; set; }
        public string VIEW_STATUS_CODE { get; set; }

        public void Process()
        {
            StringBuilder html = new StringBuilder("<table class=grid id='" + Name + "'>");
            DataSet data = WXFLite?.Data;
            int pages = 0;
            if (data != null && data.Tables.Contains("Rows"))
            {
                html.Append("<thead><tr>");
                foreach (DataRow column in data.Tables["Columns"].Rows)
                {
                    html.Append("<th>" + Html.Encode(column["Caption"]) + "</th>");
                }
                html.Append("</tr></thead>");
                DataRowCollection rows = data.Tables["Rows"].Rows;
                for (int i = 0; i < rows.Count; i++)
                {
                    if (i % PageSize == 0)
                    {
                        pages++;
                        html.Append((i == 0 ? "" : "</tbody>") + "<tbody id='" + Name + "_" + pages + "'" + (i == 0 ? ">" : " hidden>"));
                    }
                    html.Append("<tr><td>" + string.Join("</td><td>", rows[i].ItemArray.Select(Html.Encode)) + "</td></tr>");
                }
                html.Append(pages == 0 ? "" : "</tbody>");
            }
            html.Append("</table>");
            for (int page = 1; pages > 1 && page <= pages; page++)
            {
                html.Append(" <a href='#' onclick=\"for (var b of document.querySelectorAll('#" + Name + " tbody')) b.hidden = b.id != '" + Name + "_" + page + "'; return false;\">" + page + "</a>");
            }
            Markup = html.ToString();
        }
    }

    /// <summary>Shows the document at FileUrl in the page.</summary>
    public class WebDocViewer
    {
        public string FileUrl { get; set; }

        public void Render(HtmlTextWriter writer)
        {
            writer.Write("<script src='../js/Ixlelin.js'></script><iframe id=ZZDocViewer src='" + Html.Encode(FileUrl) + "' style='width:100%;border:0'></iframe>");
        }
    }

    /// <summary>
    /// UPl/PrintableDocument.ashx: Txt_FileURL returns a document written under the site's Temp
    /// folder; Txt_LOGON_CACHE returns the cached result of the database d through the class that
    /// lnk_DefaultPrintableDocument names in cfg/PrintableDocument.xml (xls as a spreadsheet).
    /// </summary>
    public class PrintableDocumentHandler : IHttpHandler
    {
        public bool IsReusable => false;

        public void ProcessRequest(HttpContext context)
        {
            string appPath = BaseAction.AppPath();
            string file = ZZGeneral.XRequest("Txt_FileURL");
            string key = ZZGeneral.XRequest("lnk_DefaultPrintableDocument");
            if (file == "")
            {
                Wxf result = XDataCache.Read(ZZGeneral.DbName(), ZZGeneral.XRequest("Txt_LOGON_CACHE"));
                if (result == null)
                {
                    context.Response.StatusCode = 404;
                    return;
                }
                VContexts settings = new VContexts(File.ReadAllText(Path.Combine(appPath, "cfg", "PrintableDocument.xml")));
                string className = settings.getValue(key == "" ? settings.getValue("DefaultPrintableDocument") : key);
                PrintableDocument document = (PrintableDocument)Dot.StreamObject.Util.ReadAssembly(Path.Combine(appPath, "System", "Extensions", className + ".dll")).CreateInstance(className);
                document.UID_CODE = ZZGeneral.XRequest("Txt_UID_CODE");
                document.LOGON_LANG = ZZGeneral.XRequest("l");
                document.APP_PATH = appPath;
                document.Trans = new StreamContext(ZZGeneral.DbName());
                document.Template = Path.Combine(appPath, "Layouts", "Default", document.UID_CODE + ".lst");
                document.WXFLite = result;
                document.Execute();
                file = document.FileUrl;
            }
            else if (!Path.GetFullPath(file).StartsWith(Path.Combine(appPath, "Temp") + Path.DirectorySeparatorChar) || !File.Exists(file))
            {
                context.Response.StatusCode = 404;
                return;
            }
            if (key == "xls")
            {
                context.Response.ContentType = "application/vnd.ms-excel";
                context.Response.AddHeader("Content-Disposition", "attachment; filename=" + ZZGeneral.XRequest("Txt_UID_CODE") + ".xls");
            }
            else
            {
                context.Response.ContentType = MimeMapping.GetMimeMapping(file);
            }
            context.Response.BinaryWrite(File.ReadAllBytes(file));
        }
    }
}
