// Stand-in for the five websites that the collectors read, which are gone, and for the program's
// update server. It listens on 127.0.0.1 only and answers as an HTTP proxy (a request line with a
// full address) or as a plain server (a path and a Host header). Every page is made per request
// from the catalogue movies.xml; /update/ on localhost serves the files of update/.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace Sites
{
	public static class Server
	{
		private static readonly string folder = AppDomain.CurrentDomain.BaseDirectory;

		private static readonly Encoding gb2312 = Encoding.GetEncoding("gb2312");

		/// <summary>
		/// Each host's pages, given the path and the query or form fields; an unknown path gives null.
		/// </summary>
		private static readonly Dictionary<string, Func<string, NameValueCollection, string>> hosts = new Dictionary<string, Func<string, NameValueCollection, string>>
		{
			{ "www.2tu.cc", Site2tu.Page },
			{ "www.7tvb.com", Site7tvb.Page },
			{ "www.370kan.com", Site370kan.Page },
			{ "www.93tvb.net", Site93tvb.Page },
			{ "list.iqiyi.com", SiteIqiyi.Page },
			{ "search.video.iqiyi.com", SiteIqiyi.Page },
			{ "so.iqiyi.com", SiteIqiyi.Page },
			{ "www.iqiyi.com", SiteIqiyi.Page },
			{ "cache.video.qiyi.com", SiteIqiyi.Page },
		};

		public static readonly List<XElement> Movies = XDocument.Load(Path.Combine(folder, "movies.xml")).Root.Elements("Movie").ToList();

		public static int Main(string[] args)
		{
			int port = Start(args.Length > 0 ? int.Parse(args[0]) : 8088);
			Console.WriteLine("Sites: http://127.0.0.1:" + port);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		/// <summary>
		/// Starts serving on 127.0.0.1; port 0 takes a free port. Returns the port.
		/// </summary>
		public static int Start(int port)
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Thread accept = new Thread(() =>
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					ThreadPool.QueueUserWorkItem(c => Serve((TcpClient)c), client);
				}
			});
			accept.IsBackground = true;
			accept.Start();
			return ((IPEndPoint)listener.LocalEndpoint).Port;
		}

		private static void Serve(TcpClient client)
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				StringBuilder head = new StringBuilder();
				while (!head.ToString().EndsWith("\r\n\r\n"))
				{
					int b = stream.ReadByte();
					if (b < 0)
						return;
					head.Append((char)b);
				}
				string[] lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
				Dictionary<string, string> headers = lines.Skip(1).Select(l => l.Split(new[] { ':' }, 2))
					.ToDictionary(h => h[0].Trim().ToLowerInvariant(), h => h[1].Trim());
				string[] request = lines[0].Split(' ');
				Uri url = new Uri(request[1].StartsWith("/") ? "http://" + headers["host"] + request[1] : request[1]);
				if (headers.ContainsKey("expect"))
					Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
				byte[] body = new byte[headers.ContainsKey("content-length") ? int.Parse(headers["content-length"]) : 0];
				for (int read = 0; read < body.Length;)
					read += stream.Read(body, read, body.Length - read);

				byte[] page = null;
				Func<string, NameValueCollection, string> site;
				if ((url.Host == "localhost" || url.Host == "127.0.0.1") && url.AbsolutePath.StartsWith("/update/"))
				{
					string file = Path.Combine(folder, "update", Path.GetFileName(url.AbsolutePath));
					if (File.Exists(file))
						page = File.ReadAllBytes(file);
				}
				else if (hosts.TryGetValue(url.Host, out site))
				{
					// The iqiyi hosts send utf-8, the others gb2312.
					Encoding charset = url.Host.Contains("qiyi") ? Encoding.UTF8 : gb2312;
					NameValueCollection fields = HttpUtility.ParseQueryString(url.Query, charset);
					fields.Add(HttpUtility.ParseQueryString(Encoding.ASCII.GetString(body), charset));
					string text = site(url.AbsolutePath, fields);
					if (text != null)
						page = charset.GetBytes(text);
				}
				// Every connection is closed after one answer; a client that came through the proxy reads that from Proxy-Connection.
				Write(stream, (page == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") + "\r\nContent-Length: " + (page ?? new byte[0]).Length + "\r\nConnection: close\r\nProxy-Connection: close\r\n\r\n");
				if (page != null)
					stream.Write(page, 0, page.Length);
			}
		}

		private static void Write(Stream stream, string text)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}

		public static string Field(this XElement movie, string name)
		{
			return (string)movie.Attribute(name);
		}

		public static XElement ById(string id)
		{
			return Movies.FirstOrDefault(m => m.Field("Id") == id);
		}

		/// <summary>
		/// A list page: the movies of the category that the site's list id maps to (none for an
		/// unknown id), 2 a page; an empty page number is page 1.
		/// </summary>
		public static List<XElement> ListPage(Dictionary<string, string> lists, string id, string page)
		{
			string category;
			lists.TryGetValue(id, out category);
			return PageOf(Movies.Where(m => m.Field("Category") == category), page);
		}

		/// <summary>
		/// A search page: the movies whose name holds the word, 2 a page.
		/// </summary>
		public static List<XElement> SearchPage(string word, string page)
		{
			return PageOf(Movies.Where(m => !string.IsNullOrEmpty(word) && m.Field("Name").Contains(word)), page);
		}

		private static List<XElement> PageOf(IEnumerable<XElement> movies, string page)
		{
			int n = string.IsNullOrEmpty(page) ? 1 : int.Parse(page);
			return movies.Skip((n - 1) * 2).Take(2).ToList();
		}

		/// <summary>
		/// The play script of www.2tu.cc and www.7tvb.com: VideoInfoList=unescape('…') holds
		/// source$$entry#entry, sources joined by $$$.
		/// </summary>
		public static string VideoInfoList(XElement movie)
		{
			return "var VideoInfoList=unescape('" + Uri.EscapeDataString(string.Join("$$$", movie.Elements("Source").Select(s => s.Field("Name") + "$$" + s.Value))) + "');";
		}

		/// <summary>
		/// The play list as VideoListJson holds it: [['source',['entry','entry']],…], with
		/// non-ASCII text written as \uXXXX.
		/// </summary>
		public static string VideoListJson(XElement movie)
		{
			string json = "[" + string.Join(",", movie.Elements("Source").Select(s =>
				"['" + s.Field("Name") + "',['" + string.Join("','", s.Value.Split('#')) + "']]")) + "]";
			return Regex.Replace(json, @"[^\x00-\x7f]", c => "\\u" + ((int)c.Value[0]).ToString("x4"));
		}
	}
}
