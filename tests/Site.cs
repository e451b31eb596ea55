/*
 * Gives each test instance a fresh temp folder, points the app domain's application path and
 * DataDirectory at the site folder and that folder, and builds MAIN.db there from the schema and
 * seed scripts. Get runs a handler in-process through a SimpleWorkerRequest subclass that fixes
 * client address, user agent and path mapping, and returns what it wrote. The app-domain data and
 * HttpContext.Current are process-wide, so each constructor and each Get overwrite what the last
 * one set.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using Mono.Data.Sqlite;
using Xunit;

namespace Ixlelin.UserPanel.Tests
{
    /// <summary>
    /// Each test gets a new database made from db/ and runs the handlers as the host does: the
    /// site folder is the application's path, the request comes from a given address.
    /// </summary>
    [Collection("Site")]
    public abstract class Site : IDisposable
    {
        /// <summary>
        /// Three levels above the binaries folder. It ends with "/" because paths are appended to
        /// it directly, as in Root + "site/".
        /// </summary>
        protected static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..")) + "/";
        protected readonly string Data = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        protected HttpContext Context;

        protected Site()
        {
            Directory.CreateDirectory(Data);
            // HttpRuntime reads these app-domain keys for the physical and virtual application
            // path, so requests can run inside the test domain.
            AppDomain.CurrentDomain.SetData(".appPath", Root + "site/");
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            // Points the DataDirectory setting at this folder, where Sql also creates MAIN.db.
            AppDomain.CurrentDomain.SetData("DataDirectory", Data);
            // Schema and seed run as one command text, executed statement by statement.
            Sql(File.ReadAllText(Root + "db/schema.sql") + File.ReadAllText(Root + "db/seed.sql"));
        }

        /// <summary>
        /// Opens a new connection on each call and returns the first column of the first row as
        /// text, for example "0" from COUNT(*). A statement with no result set gives null, which
        /// Convert.ToString turns into "".
        /// </summary>
        protected string Sql(string sql)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(Data, "MAIN.db")))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = sql;
                return Convert.ToString(command.ExecuteScalar());
            }
        }

        /// <summary>The page that handler writes for page?query, asked from address with agent.</summary>
        protected string Get(IHttpHandler handler, string page, string query, string address = "127.0.0.1", string agent = null)
        {
            StringWriter output = new StringWriter();
            Context = new HttpContext(new Request(page, query, address, agent, output));
            HttpContext.Current = Context;
            handler.ProcessRequest(Context);
            // Flush moves the buffered response into the StringWriter before it is read.
            Context.Response.Flush();
            return output.ToString();
        }

        protected string Screen(string query, string address = "127.0.0.1", string agent = null)
        {
            return Get(new UID22007AUI(), "UPl/UID22007A.ashx", query, address, agent);
        }

        public void Dispose()
        {
            Directory.Delete(Data, true);
        }

        private class Request : SimpleWorkerRequest
        {
            private readonly string _Address;
            private readonly string _Agent;

            public Request(string page, string query, string address, string agent, TextWriter output) : base("/", Root + "site/", page, query, output)
            {
                _Address = address;
                _Agent = agent;
            }

            public override string GetRemoteAddress() => _Address;

            /// <summary>
            /// Maps "/x" to Root + "site/x".
            /// </summary>
            public override string MapPath(string path) => Root + "site" + path;

            /// <summary>
            /// Only the User-Agent header is replaced, and a null agent means the request sends
            /// none.
            /// </summary>
            public override string GetKnownRequestHeader(int index) => index == HeaderUserAgent ? _Agent : base.GetKnownRequestHeader(index);
        }
    }
}
