using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Sites
{
	/// <summary>
	/// 370看看, www.370kan.com, in the layout that Website370kan reads.
	/// </summary>
	public static class Site370kan
	{
		/// <summary>
		/// Only list ids 28 and 43 give movies in this stub, two a page, drawn from the shared
		/// catalogue; any other id gives an empty list, unlike the site itself, whose lists showed
		/// its own catalogue.
		/// </summary>
		private static readonly Dictionary<string, string> lists = new Dictionary<string, string> { { "28", "动作片" }, { "43", "国产剧" } };

		public static string Page(string path, NameValueCollection fields)
		{
			Match m = Regex.Match(path, @"^/kanlist/kanindex(\d+)(?:_(\d+))?\.html$");
			if (m.Success)
				return Frame("<div><div><div><ul>" + Items(Server.ListPage(lists, m.Groups[1].Value, m.Groups[2].Value)) + "</ul></div></div></div>");
			if (path == "/search.asp")
				return Frame("<div><div><div><ul>" + Items(Server.SearchPage(fields["searchword"], fields["page"])) + "</ul></div></div></div>");
			XElement movie = Server.ById(Regex.Match(path, @"^/(?:kan|play|playdata)/(\d+)").Groups[1].Value);
			if (movie == null)
				return null;
			if (path.StartsWith("/kan/"))
				return Frame("<div><div><div><dl><dt><img src=\"" + movie.Field("Image") + "\" /></dt><dd>名称：" + movie.Field("Name") + "</dd><dd>主演："
					+ movie.Field("Actor") + "</dd><dd>导演：" + movie.Field("Director") + "</dd><dd><span>年代：" + movie.Field("Year") + "</span><span>地区："
					+ movie.Field("Area") + "</span></dd><dd><span>更新：" + movie.Field("UpdateTime") + "</span><span>语言：" + movie.Field("Language")
					+ "</span></dd><dd>备注：" + movie.Field("Remarks") + "</dd></dl><div id=\"Url11\">" + movie.Field("Introduce")
					+ "</div><div id=\"Url1\">\n<ul><li><a href=\"/play/" + movie.Field("Id") + ".html\">播放</a></li></ul></div></div></div></div>");
			if (path.StartsWith("/play/"))
				return Frame("<div></div><div></div><div><div></div><div><div><script type=\"text/javascript\" src=\"/playdata/" + movie.Field("Id")
					+ ".js\"></script></div></div></div>");
			return "var VideoListJson=" + Server.VideoListJson(movie) + ",urlinfo='http://www.370kan.com/play/';";
		}

		/// <summary>
		/// The page: /html/body/div[3] holds main.
		/// </summary>
		private static string Frame(string main)
		{
			return "<html><head><title>370看看</title></head><body><div>top</div><div>nav</div><div>" + main + "</div></body></html>";
		}

		private static string Items(List<XElement> movies)
		{
			return string.Concat(movies.Select(movie => "<li><div><a href=\"/kan/" + movie.Field("Id") + ".html\"><img src=\"" + movie.Field("Image")
				+ "\" /></a></div><div><h3><a href=\"/kan/" + movie.Field("Id") + ".html\">" + movie.Field("Name") + "</a></h3><p>主演：" + movie.Field("Actor")
				+ "</p><p>类型：" + movie.Field("Category") + "</p><p>状态：" + movie.Field("State") + "</p><p>上映：" + movie.Field("UpdateTime") + "</p></div></li>"));
		}
	}
}
