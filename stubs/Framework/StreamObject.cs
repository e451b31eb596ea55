// Stand-in for the maker's framework (Dot.StreamObject): data access on SQLite through
// Mono.Data.Sqlite, named values, the result set (Wxf), the trace and the exceptions.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using Mono.Data.Sqlite;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("HtmlDocument")]

namespace Dot.StreamObject
{
    /// <summary>The database named DbName in the connectionStrings of the configuration.</summary>
    public class StreamContext
    {
        /// <summary>Values that the next QueryRows.Open binds to @p0, @p1, ...</summary>
        internal readonly List<object> Parameters = new List<object>();

        public StreamContext(string DbName)
        {
            this.DbName = DbName;
        }

        public string DbName { get; }

        internal SqliteConnection Connect()
        {
            ConnectionStringSettings setting = Settings.Web.ConnectionStrings.ConnectionStrings[DbName ?? ""];
            if (setting == null)
            {
                throw new StreamException("No database is configured under the name [" + DbName + "]");
            }
            SqliteConnection connection = new SqliteConnection(setting.ConnectionString);
            connection.Open();
            return connection;
        }
    }

    /// <summary>The site's Web.config, read as a file so that it reads the same inside and outside the host.</summary>
    internal static class Settings
    {
        private static Configuration _Web;

        internal static Configuration Web => _Web ?? (_Web = ConfigurationManager.OpenMappedExeConfiguration(
            new ExeConfigurationFileMap { ExeConfigFilename = Ixlelin.Framework.Business.BaseAction.AppPath() + "Web.config" }, ConfigurationUserLevel.None));

        internal static string App(string key) => Web.AppSettings.Settings[key]?.Value;
    }

    /// <summary>Runs CommandText with the context's parameters and walks the rows it returned.</summary>
    public class QueryRows
    {
        private readonly StreamContext _Trans;
        private readonly List<object[]> _Rows = new List<object[]>();
        private readonly Dictionary<string, int> _Names = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private int _Position;

        public QueryRows(StreamContext Trans)
        {
            _Trans = Trans;
        }

        public string CommandText { get; set; }

        public void Open()
        {
            _Rows.Clear();
            _Names.Clear();
            _Position = 0;
            try
            {
                using (SqliteConnection connection = _Trans.Connect())
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = CommandText;
                    for (int i = 0; i < _Trans.Parameters.Count; i++)
                    {
                        command.Parameters.AddWithValue("@p" + i, _Trans.Parameters[i]);
                    }
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            _Names[reader.GetName(i)] = i;
                        }
                        while (reader.Read())
                        {
                            object[] row = new object[reader.FieldCount];
                            reader.GetValues(row);
                            _Rows.Add(row);
                        }
                    }
                }
            }
            catch (SqliteException e)
            {
                throw new StreamException(e.Message + " in [" + CommandText + "]", e);
            }
            finally
            {
                _Trans.Parameters.Clear();
            }
        }

        public void Close()
        {
            _Position = _Rows.Count;
        }

        public bool EOF => _Position >= _Rows.Count;

        public void MoveNext()
        {
            _Position++;
        }

        public string this[int index] => Convert.ToString(_Rows[_Position][index], CultureInfo.InvariantCulture);

        public string getValue(string name) => this[_Names[name]];

        public bool getBoolean(string name) => getInteger(name) != 0;

        public int getInteger(string name)
        {
            string value = getValue(name);
            return value == "" ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A bag of named values; a missing name gives "" or 0.</summary>
    public class VContexts
    {
        private readonly Dictionary<string, string> _Values = new Dictionary<string, string>();

        public VContexts() { }

        /// <summary>Reads &lt;root&gt;&lt;key&gt;value&lt;/key&gt;...&lt;/root&gt;.</summary>
        public VContexts(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            foreach (XmlNode node in document.DocumentElement.ChildNodes)
            {
                if (node is XmlElement)
                {
                    _Values[node.Name] = node.InnerText;
                }
            }
        }

        public object this[string name]
        {
            set { _Values[name] = Convert.ToString(value, CultureInfo.InvariantCulture); }
        }

        public string getValue(string name) => _Values.TryGetValue(name, out string value) ? value : "";

        public int getInteger(string name) => int.TryParse(getValue(name), out int value) ? value : 0;
    }

    /// <summary>One result column: the name of its field and the caption shown over it.</summary>
    public class AttributeMapping
    {
        public string Name { get; set; }
        public string Caption { get; set; }
    }

    /// <summary>
    /// The result set, held in a DataSet: the tables Variables (Name, Value, Type), Columns
    /// (Name, Caption) and Rows (one field per declared column). It travels as XML.
    /// </summary>
    public class Wxf
    {
        internal DataSet Data = new DataSet("Wxf");
        private DataRow _Row;

        public void XDeclareStart()
        {
            Data = new DataSet("Wxf");
            Data.Tables.Add("Variables").Columns.AddRange(new[] { new DataColumn("Name"), new DataColumn("Value"), new DataColumn("Type") });
            Data.Tables.Add("Columns").Columns.AddRange(new[] { new DataColumn("Name"), new DataColumn("Caption") });
        }

        public void Variable(string name, string value)
        {
            Variable(name, value, "string");
        }

        public void Variable(string name, string value, string type)
        {
            Data.Tables["Variables"].Rows.Add(name, value, type);
        }

        public void XDeclare(AttributeMapping column)
        {
            Data.Tables["Columns"].Rows.Add(column.Name, column.Caption);
        }

        public void XDeclareFinal()
        {
            DataTable rows = Data.Tables.Add("Rows");
            foreach (DataRow column in Data.Tables["Columns"].Rows)
            {
                rows.Columns.Add((string)column["Name"]);
            }
        }

        public void AddNew()
        {
            _Row = Data.Tables["Rows"].NewRow();
        }

        public object this[string name]
        {
            set { _Row[name] = value; }
        }

        public void Update()
        {
            Data.Tables["Rows"].Rows.Add(_Row);
        }

        public int RecordCount => Data.Tables.Contains("Rows") ? Data.Tables["Rows"].Rows.Count : 0;

        internal string Variables(string name)
        {
            DataRow[] found = Data.Tables["Variables"].Select("Name = '" + name.Replace("'", "''") + "'");
            return found.Length == 0 ? "" : (string)found[0]["Value"];
        }

        internal string ToXml()
        {
            StringWriter writer = new StringWriter();
            Data.WriteXml(writer, XmlWriteMode.WriteSchema);
            return writer.ToString();
        }

        internal static Wxf FromXml(string xml)
        {
            Wxf wxf = new Wxf();
            wxf.Data.ReadXml(new StringReader(xml), XmlReadMode.ReadSchema);
            return wxf;
        }
    }

    /// <summary>Trace lines go to standard error, which the host keeps in its log.</summary>
    public static class ZZTrace
    {
        public static void Debug(string file, string message)
        {
            Console.Error.WriteLine("DEBUG " + file + ": " + message);
        }

        public static void Debug(string file, object value)
        {
            Debug(file, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        public static void Error(string file, string message)
        {
            Console.Error.WriteLine("ERROR " + file + ": " + message);
        }
    }

    public class StreamException : Exception
    {
        public StreamException(string message, Exception inner = null) : base(message, inner) { }
    }

    /// <summary>A broken business rule: Name picks the message, Logistic and Refx fill it.</summary>
    public class LogisticException : Exception
    {
        public LogisticException(string name, string logistic, string refx) : base(name + ": " + logistic + " " + refx)
        {
            Name = name;
            Logistic = logistic;
            Refx = refx;
        }

        public string Name { get; }
        public string Logistic { get; }
        public string Refx { get; }
    }

    public static class Util
    {
        public static Assembly ReadAssembly(string path)
        {
            return Assembly.LoadFrom(path);
        }
    }
}
