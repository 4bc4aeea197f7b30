// Stand-in for the level data server. Listens on 127.0.0.1 and answers the app's query
// .../scripts/WBAPP.EXE?WBLEV?V=...?R=<group>?D=<dd.MM.yyyy>?G=... from a data file whose lines are
// group|region|day offset|level: for each line of group R one row
// group|region|day|update time|level|typ|, the day being D plus the offset; rows joined by "\n".
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace LevelServer
{
    public class Server
    {
        readonly HttpListener listener = new HttpListener();
        readonly string dataFile;

        public Server(int port, string dataFile)
        {
            this.dataFile = dataFile;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public static void Main(string[] args)
        {
            var server = new Server(int.Parse(args[0]), args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "levels.txt"));
            server.Start();
            Console.WriteLine("level server on 127.0.0.1:" + args[0]);
            Task.Delay(-1).Wait();
        }

        public void Start()
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    byte[] body = Encoding.UTF8.GetBytes(Answer(context.Request.RawUrl));
                    context.Response.ContentType = "text/plain; charset=utf-8";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
        }

        public void Stop() => listener.Close();

        /// <summary>The rows for the group and date that the query names.</summary>
        public string Answer(string query)
        {
            string[] fields = query.Split('?');
            string group = fields.FirstOrDefault(f => f.StartsWith("R="))?.Substring(2);
            string date = fields.FirstOrDefault(f => f.StartsWith("D="))?.Substring(2);
            if (group == null || date == null) return "";
            DateTime d = DateTime.ParseExact(date, "dd.MM.yyyy", CultureInfo.InvariantCulture);

            return string.Join("\n", File.ReadAllLines(dataFile)
                .Select(l => l.Split('|'))
                .Where(l => l.Length == 4 && l[0] == group)
                .Select(l =>
                {
                    int offset = int.Parse(l[2]);
                    DateTime day = d.AddDays(offset);
                    DateTime updated = (offset <= 0 ? day : d).AddHours(6);
                    return l[0] + "|" + l[1] + "|" + day.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture) + "|" +
                           updated.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "|" + l[3] + "|" + (offset > 0 ? 1 : 0) + "|";
                }));
        }
    }
}
