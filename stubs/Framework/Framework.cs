// Stand-in for the maker's framework (Ixlelin.Framework, .Business and .Util): the host's
// entry, the query definitions, captions, rights, live sessions, the result cache, messages,
// option lists and the request helpers, all read from the SQLite database of db/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using Dot.StreamObject;
using Ixlelin.Framework.Util;

namespace Ixlelin.Framework
{
    internal static class Db
    {
        /// <summary>Opens sql with values bound to @p0, @p1, ... in their order.</summary>
        internal static QueryRows Query(StreamContext trans, string sql, params object[] values)
        {
            trans.Parameters.AddRange(values);
            QueryRows rows = new QueryRows(trans);
            rows.CommandText = sql;
            rows.Open();
            return rows;
        }
    }

    public abstract class BBTask
    {
        public string ZZLiveBlock { get; set; }
        public string ZZLOGON_ID { get; set; }
        public string UID_CODE { get; set; }
        public StreamContext Trans { get; set; }

        public abstract void OnInit();
        public abstract void Process();
    }

    /// <summary>One criterion: form control Txt_ACCESS_TABLE_NAME_ACCESS_COLUMN_NAME feeds TABLE_NAME.COLUMN_NAME.</summary>
    public class ZZMapping
    {
        public string ACCESS_TABLE_NAME { get; set; }
        public string ACCESS_COLUMN_NAME { get; set; }
        public string TABLE_NAME { get; set; }
        public string COLUMN_NAME { get; set; }
    }

    /// <summary>Reads the query definition UGET_CODE: its SQL (ZZREFXM) and its mappings (ZZREFXD).</summary>
    public class ZZRefx
    {
        public string UGET_CODE { get; set; }
        public StreamContext Trans { get; set; }
        public string USQL_CODE { get; private set; } = "";
        public List<ZZMapping> Ref_Mapping { get; } = new List<ZZMapping>();

        public void Refx()
        {
            QueryRows rows = Db.Query(Trans, "SELECT USQL_CODE FROM ZZREFXM WHERE UGET_CODE = @p0", UGET_CODE);
            if (rows.EOF)
            {
                throw new LogisticException("msg_RefxNotFound", UGET_CODE, "ZZREFXM");
            }
            USQL_CODE = rows.getValue("USQL_CODE");
            rows = Db.Query(Trans, "SELECT * FROM ZZREFXD WHERE UGET_CODE = @p0 ORDER BY ORDINAL", UGET_CODE);
            for (; !rows.EOF; rows.MoveNext())
            {
                ZZMapping mapping = new ZZMapping();
                mapping.ACCESS_TABLE_NAME = rows.getValue("ACCESS_TABLE_NAME");
                mapping.ACCESS_COLUMN_NAME = rows.getValue("ACCESS_COLUMN_NAME");
                mapping.TABLE_NAME = rows.getValue("TABLE_NAME");
                mapping.COLUMN_NAME = rows.getValue("COLUMN_NAME");
                Ref_Mapping.Add(mapping);
            }
        }
    }

    /// <summary>Reads the select list of a query into a ZZQLite, one column per item in order.</summary>
    public class ZZSQLStatement
    {
        public StreamContext Trans { get; set; }
        public string ZZLiveBlock { get; set; }
        public string UID_CODE { get; set; }
        public ZZQLite oZZQLite { get; private set; }

        public void Process(string sql)
        {
            oZZQLite = new ZZQLite();
            oZZQLite.Trans = Trans;
            oZZQLite.Sql = sql;
            string list = Regex.Match(sql, @"^\s*SELECT\s+(.*?)\s+FROM\s", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value;
            foreach (string item in list.Split(','))
            {
                // The alias, else the column after the table's dot.
                string name = Regex.Match(item.Trim(), @"\w+$").Value;
                AttributeMapping column = new AttributeMapping();
                column.Name = name;
                column.Caption = "lbl_" + name;
                oZZQLite.AttributeMappings.Add(column);
            }
        }
    }

    /// <summary>
    /// Collects the criteria and makes the final SELECT; the values go to the Trans as parameters.
    /// The definition's COLUMN_NAME may carry its comparison after a space ("PPO_REQ_DATE &gt;=",
    /// "PPO_NO LIKE"); a bare column compares with "=".
    /// </summary>
    public class ZZQLite
    {
        internal StreamContext Trans;
        internal string Sql = "";
        private readonly List<string> _Where = new List<string>();
        private readonly List<object> _Values = new List<object>();

        public string ZZLiveBlock { get; set; }
        public List<AttributeMapping> AttributeMappings { get; } = new List<AttributeMapping>();
        public string SQLStatement { get; private set; } = "";

        public void AddXWhereClause(string table, string column, string condition)
        {
            if (string.IsNullOrEmpty(condition))
            {
                return;
            }
            string[] parts = column.Split(new[] { ' ' }, 2);
            _Where.Add(table + "." + parts[0] + " " + (parts.Length > 1 ? parts[1] : "=") + " @p" + _Values.Count);
            _Values.Add(condition);
        }

        public void Make()
        {
            int order = Sql.LastIndexOf(" ORDER BY ", StringComparison.OrdinalIgnoreCase);
            string head = order < 0 ? Sql : Sql.Substring(0, order);
            if (_Where.Count > 0)
            {
                head += (Regex.IsMatch(head, @"\sWHERE\s", RegexOptions.IgnoreCase) ? " AND " : " WHERE ") + string.Join(" AND ", _Where);
            }
            SQLStatement = head + (order < 0 ? "" : Sql.Substring(order));
            Trans.Parameters.AddRange(_Values);
        }
    }

    /// <summary>
    /// Captions (ZZCAPTM) in LOGON_LANG, else the live session's language, else the configured
    /// LOGON_LANG. A screen's own label comes before the shared one (UID_CODE ''); an unknown
    /// label gives the label itself.
    /// </summary>
    public class ZZCaptions
    {
        private Dictionary<string, string> _Captions;

        public string ZZLiveBlock { get; set; }
        public string DbName { get; set; }
        public string LOGON_LANG { get; set; }

        public void LoadCaption()
        {
            string lang = LOGON_LANG;
            if (string.IsNullOrEmpty(lang))
            {
                lang = XLiveManagement.Read(DbName, ZZLiveBlock).getValue("LOGON_LANG");
            }
            if (lang == "")
            {
                lang = Settings.App("LOGON_LANG");
            }
            _Captions = new Dictionary<string, string>();
            QueryRows rows = Db.Query(new StreamContext(DbName), "SELECT UID_CODE, LABEL_ID, CAPTION FROM ZZCAPTM WHERE LANG = @p0", lang);
            for (; !rows.EOF; rows.MoveNext())
            {
                _Captions[rows.getValue("UID_CODE") + "." + rows.getValue("LABEL_ID")] = rows.getValue("CAPTION");
            }
        }

        public string Caption(string label)
        {
            return Caption("", label);
        }

        public string Caption(string uid, string label)
        {
            if (_Captions == null)
            {
                LoadCaption();
            }
            return _Captions.TryGetValue(uid + "." + label, out string caption) || _Captions.TryGetValue("." + label, out caption) ? caption : label;
        }
    }

    /// <summary>The rights table ZZACCESSM: one row per screen, user and right held.</summary>
    public class ZZDocsPermission
    {
        public string ZZLiveBlock { get; set; }
        public StreamContext Trans { get; set; }

        public bool AccessRight(string uid, string logonId, string right)
        {
            return !Db.Query(Trans, "SELECT 1 FROM ZZACCESSM WHERE UID_CODE = @p0 AND LOGON_ID = @p1 AND RIGHT_CODE = @p2", uid, logonId, right).EOF;
        }
    }

    public class ZZDataPermission
    {
    }

    public class ZZUSRDefine
    {
        public string ZZLiveBlock { get; set; }
    }

    public class XConvert
    {
        public string ZZLiveBlock { get; set; }
        public StreamContext Trans { get; set; }
    }

    /// <summary>The live sessions (ZZLIVEM) that the sign-in wrote, by their live block.</summary>
    public class XLiveManagement
    {
        private static readonly XLiveManagement _Instance = new XLiveManagement();

        public static XLiveManagement getInstance()
        {
            return _Instance;
        }

        public string DbName { get; set; }

        public VContexts this[string liveBlock] => Read(DbName, liveBlock);

        /// <summary>True when the request comes from the address that the session signed in from.</summary>
        public bool CheckValidRequest(string liveBlock)
        {
            return this[liveBlock].getValue("IP_ADDRESS") == ZZGeneral.IPAddress();
        }

        internal static VContexts Read(string dbName, string liveBlock)
        {
            VContexts session = new VContexts();
            QueryRows rows = Db.Query(new StreamContext(dbName), "SELECT LOGON_ID, LOGON_LANG, IP_ADDRESS FROM ZZLIVEM WHERE LIVE_BLOCK = @p0", liveBlock ?? "");
            if (!rows.EOF)
            {
                session["LOGON_ID"] = rows.getValue("LOGON_ID");
                session["LOGON_LANG"] = rows.getValue("LOGON_LANG");
                session["IP_ADDRESS"] = rows.getValue("IP_ADDRESS");
            }
            return session;
        }
    }

    /// <summary>A query result (CONTEXT) stored as XML under LOGON_CACHE in ZZCACHEM of DbName.</summary>
    public class XDataCache
    {
        public string LOGON_CACHE { get; set; } = "";
        public string APP_PATH { get; set; }
        public string ZZLOGON_ID { get; set; }
        public string ZZLiveBlock { get; set; }
        public string UID_CODE { get; set; }
        public string IPAddress { get; set; }
        public Wxf CONTEXT { get; set; }
        public string DbName { get; set; }

        public void Write()
        {
            Db.Query(new StreamContext(DbName), "INSERT INTO ZZCACHEM (LOGON_CACHE, LOGON_ID, LIVE_BLOCK, UID_CODE, IP_ADDRESS, CONTEXT) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                LOGON_CACHE, ZZLOGON_ID, ZZLiveBlock, UID_CODE, IPAddress, CONTEXT.ToXml());
        }

        /// <summary>The result stored under key, or null.</summary>
        internal static Wxf Read(string dbName, string key)
        {
            QueryRows rows = Db.Query(new StreamContext(dbName), "SELECT CONTEXT FROM ZZCACHEM WHERE LOGON_CACHE = @p0", key);
            return rows.EOF ? null : Wxf.FromXml(rows.getValue("CONTEXT"));
        }
    }

    /// <summary>Base of a printable-document extension: Execute writes the file named by FileUrl.</summary>
    public abstract class PrintableDocument
    {
        public string LOGON_LANG { get; set; }
        public string UID_CODE { get; set; }
        public string APP_PATH { get; set; }
        public StreamContext Trans { get; set; }
        public string Template { get; set; }
        public Wxf WXFLite { get; set; }
        public string FileUrl { get; set; } = "";

        public abstract void Execute();
    }

    /// <summary>The text of a LogisticException: the caption named by its Name, filled with {0} Logistic and {1} Refx.</summary>
    public class MessageInfo
    {
        public string DbName { get; set; }
        public StreamContext Trans { get; set; }
        public string ZZLiveBlock { get; set; }

        public string XMessageInfo(string uid, string name, string logistic, string refx)
        {
            ZZCaptions captions = new ZZCaptions { ZZLiveBlock = ZZLiveBlock, DbName = DbName };
            return string.Format(captions.Caption(uid, name), logistic, refx);
        }
    }

    /// <summary>Reads the option list OPT_CODE (ZZOPTIONM) into Option, value to caption; All_Opt puts an empty choice first.</summary>
    public class XOption
    {
        public string ZZLiveBlock { get; set; }
        public string UID_CODE { get; set; }
        public StreamContext Trans { get; set; }
        public string LOGON_LANG { get; set; }
        public bool All_Opt { get; set; }
        public string OPT_CODE { get; set; }
        public Dictionary<string, string> Option { get; private set; }

        public void Process()
        {
            Option = new Dictionary<string, string>();
            if (All_Opt)
            {
                Option[""] = "";
            }
            QueryRows rows = Db.Query(Trans, "SELECT OPT_VALUE, CAPTION FROM ZZOPTIONM WHERE OPT_CODE = @p0 AND LANG = @p1 ORDER BY ORDINAL", OPT_CODE, LOGON_LANG);
            for (; !rows.EOF; rows.MoveNext())
            {
                Option[rows.getValue("OPT_VALUE")] = rows.getValue("CAPTION");
            }
        }
    }
}

namespace Ixlelin.Framework.Business
{
    /// <summary>
    /// The host's entry for a screen: OnInit, Process (the event named by ZZEventStatus), then
    /// Render on the response.
    /// </summary>
    public abstract class BaseAction : IHttpHandler
    {
        public string ZZLiveBlock { get; set; } = "";
        public string ZZLOGON_ID { get; set; } = "";
        public string ZZEventStatus { get; set; } = "";
        public string ZZEventArgs { get; set; } = "";
        public string ZZVIEW_STATUS_CODE { get; set; } = "";
        public string LOGON_LANG { get; set; } = "";
        public string DbName { get; set; } = "";
        public string UID_CODE { get; set; } = "";
        public string APP_PATH { get; set; } = AppPath();
        public StreamContext Trans { get; set; }

        /// <summary>The site folder, ending in a separator.</summary>
        internal static string AppPath()
        {
            string path = HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory;
            return path.EndsWith("/") || path.EndsWith("\\") ? path : path + Path.DirectorySeparatorChar;
        }

        public bool IsReusable => false;

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/html";
            OnInit(context);
            Process();
            HtmlTextWriter writer = new HtmlTextWriter(context.Response.Output);
            Render(writer);
            writer.Flush();
        }

        public virtual void OnInit(HttpContext context) { }

        public virtual void Process()
        {
            switch (ZZEventStatus)
            {
                case "SEARCH": OnSearch(); break;
                case "PREVIEW": OnPreview(); break;
                case "CANCEL": OnCancel(); break;
            }
        }

        public virtual void OnSearch() { }
        public virtual void OnPreview() { }
        public virtual void OnCancel() { }
        public virtual void Render(HtmlTextWriter writer) { }
    }
}

namespace Ixlelin.Framework.Util
{
    public static class ZZGeneral
    {
        /// <summary>The value sent under name with the current request, or "".</summary>
        public static string XRequest(string name)
        {
            return HttpContext.Current?.Request[name] ?? "";
        }

        public static string XUID()
        {
            return Guid.NewGuid().ToString("N");
        }

        public static string IPAddress()
        {
            return HttpContext.Current?.Request.UserHostAddress ?? "";
        }

        /// <summary>The request's d, else the configured DbName.</summary>
        public static string DbName()
        {
            string name = XRequest("d");
            return name != "" ? name : Settings.App("DbName");
        }

        public static StringBuilder ReadStream(string path)
        {
            return new StringBuilder(File.ReadAllText(path));
        }

        public static string XUrlEncode(string text)
        {
            return HttpUtility.UrlEncode(text);
        }

        public static bool IsMobile()
        {
            return Regex.IsMatch(HttpContext.Current?.Request.UserAgent ?? "", "Mobi|Android|iPhone|iPad");
        }
    }
}
