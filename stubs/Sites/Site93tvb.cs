using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Sites
{
	/// <summary>
	/// 广清影院, www.93tvb.net, in the layout that Website93tvb reads.
	/// </summary>
	public static class Site93tvb
	{
		/// <summary>
		/// Only list ids 1 and 10 give movies in this stub, two a page, drawn from the shared
		/// catalogue; any other id gives an empty list, unlike the site itself, whose lists showed
		/// its own catalogue.
		/// </summary>
		private static readonly Dictionary<string, string> lists = new Dictionary<string, string> { { "1", "动作片" }, { "10", "国产剧" } };

		public static string Page(string path, NameValueCollection fields)
		{
			Match m = Regex.Match(path, @"^/plist/list(\d+)(?:_(\d+))?\.html$");
			if (m.Success)
			{
				string category;
				lists.TryGetValue(m.Groups[1].Value, out category);
				return Frame("<h3><a href=\"/\">首页</a><a href=\"" + path + "\">" + category + "</a></h3><ul>"
					+ Items(Server.ListPage(lists, m.Groups[1].Value, m.Groups[2].Value), "<p>年份：", "Year") + "</ul>");
			}
			// Search items give the update time where list items give the year.
			if (path == "/search.asp")
				return Frame("<h3>搜索结果</h3><ul>" + Items(Server.SearchPage(fields["searchword"], fields["page"]), "<p>更新：", "UpdateTime") + "</ul>");
			XElement movie = Server.ById(Regex.Match(path, @"^/(?:movie|play|playdata)/(\d+)").Groups[1].Value);
			if (movie == null)
				return null;
			if (path.StartsWith("/movie/"))
				return Frame("<div><div><div><p>状态：" + movie.Field("State") + "</p><p>类型：" + movie.Field("Category") + "</p><p>主演：" + movie.Field("Actor")
					+ "</p><p>地区：" + movie.Field("Area") + "</p><p>更新：" + movie.Field("UpdateTime") + "</p></div></div><div class=\"des\">"
					+ movie.Field("Introduce") + "</div>" + (movie.Element("Source") == null ? "" : "<div><ul><li><a href=\"/play/" + movie.Field("Id") + "-1-1.html\">播放</a></li></ul></div>") + "</div>");
			if (path.StartsWith("/play/"))
				return Frame("<div><div><div><script type=\"text/javascript\" src=\"/playdata/" + movie.Field("Id") + ".js\"></script></div></div></div>");
			return "var VideoListJson=" + Server.VideoListJson(movie) + ",urlinfo='http://www.93tvb.net/play/';";
		}

		/// <summary>
		/// The page: /html/body/div[1]/div[5] holds main.
		/// </summary>
		private static string Frame(string main)
		{
			return "<html><head><title>广清影院</title></head><body><div><div>top</div><div>nav</div><div>ad</div><div>search</div><div>" + main + "</div></div></body></html>";
		}

		/// <summary>
		/// The items, whose names carry the language in parentheses; p[3] is label and field.
		/// </summary>
		private static string Items(List<XElement> movies, string label, string field)
		{
			return string.Concat(movies.Select(movie => "<li><a href=\"/movie/" + movie.Field("Id") + ".html\"><img src=\"" + movie.Field("Image")
				+ "\" /></a><h4><a href=\"/movie/" + movie.Field("Id") + ".html\">" + movie.Field("Name") + "(" + movie.Field("Language") + ")</a></h4><p>主演："
				+ movie.Field("Actor") + "</p><p>状态：" + movie.Field("State") + "</p>" + label + movie.Field(field) + "</p></li>"));
		}
	}
}
