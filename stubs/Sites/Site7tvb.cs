using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Sites
{
	/// <summary>
	/// 新先影视, www.7tvb.com, in the layout that Website7tvb reads.
	/// </summary>
	public static class Site7tvb
	{
		/// <summary>
		/// Only list ids 1 and 23 give movies in this stub, and only id 1 among the Cantonese
		/// lists, two a page, drawn from the shared catalogue; any other id gives an empty list,
		/// unlike the site itself, whose lists showed its own catalogue.
		/// </summary>
		private static readonly Dictionary<string, string> lists = new Dictionary<string, string> { { "1", "动作片" }, { "23", "国产剧" } };

		private static readonly Dictionary<string, string> yueyu = new Dictionary<string, string> { { "1", "粤语电影" } };

		public static string Page(string path, NameValueCollection fields)
		{
			Match m = Regex.Match(path, @"^/list/(\d+)(?:_(\d+))?\.html$");
			if (m.Success)
			{
				string category;
				lists.TryGetValue(m.Groups[1].Value, out category);
				return Frame("<div><h3>影片列表 - " + category + "<span class=\"more\">更多</span></h3></div><div><ul>"
					+ Items(Server.ListPage(lists, m.Groups[1].Value, m.Groups[2].Value), false) + "</ul></div>", "");
			}
			// The Cantonese lists have no heading, and their play link is the content page.
			m = Regex.Match(path, @"^/yueyu/(\d+)(?:-(\d+))?\.html$");
			if (m.Success)
				return Frame("<div><ul>" + Items(Server.ListPage(yueyu, m.Groups[1].Value, m.Groups[2].Value), true) + "</ul></div>", "");
			if (path == "/search.asp")
				return Frame("<div><h3>搜索结果</h3></div><div><ul>" + Items(Server.SearchPage(fields["searchword"], fields["page"]), false) + "</ul></div>", "");
			XElement movie = Server.ById(Regex.Match(path, @"^/(?:detail|play|playdata)/(\d+)").Groups[1].Value);
			if (movie == null)
				return null;
			if (path.StartsWith("/detail/"))
				return Frame("<div><h1>" + movie.Field("Name") + " " + movie.Field("State") + "</h1><div class=\"description b mb\">" + movie.Field("Introduce")
					+ "</div><!--/Description--></div><div><a name=\"playlist\"></a>百度影音<a title='" + movie.Field("Name") + "' href='/play/" + movie.Field("Id")
					+ "-0-0.html'>播放</a></div>", "<div><a href=\"/\">首页</a>&nbsp;&nbsp;&raquo;&nbsp;&nbsp;<a href=\"/\">" + movie.Field("Category") + "</a></div>");
			if (path.StartsWith("/play/"))
				return Frame("", "<div><div><script type=\"text/javascript\" src=\"/playdata/" + movie.Field("Id") + ".js\"></script></div></div>");
			return Server.VideoInfoList(movie);
		}

		/// <summary>
		/// The page: /html/body/div[1]/div[4] holds div[1] and div[2].
		/// </summary>
		private static string Frame(string div1, string div2)
		{
			return "<html><head><title>新先影视</title></head><body><div><div>top</div><div>nav</div><div>ad</div><div><div>" + div1
				+ "</div><div>" + div2 + "</div></div></div></body></html>";
		}

		private static string Items(List<XElement> movies, bool yueyu)
		{
			return string.Concat(movies.Select(movie =>
			{
				string content = "/detail/" + movie.Field("Id") + ".html";
				return "<li><a href=\"" + content + "\"><img src=\"" + movie.Field("Image") + "\" /></a><h2><a href=\"" + content + "\">" + movie.Field("Name")
					+ "</a></h2><p>主演：" + movie.Field("Actor") + "</p><p>地区：" + movie.Field("Area") + "<em>年份：" + movie.Field("Year") + "</em></p><p>语言："
					+ movie.Field("Language") + "</p><p>更新：" + movie.Field("UpdateTime") + "</p><p class=\"cpl\"><a href=\""
					+ (yueyu ? content : "/play/" + movie.Field("Id") + "-0-0.html") + "\">立即观看</a><a href=\"" + content + "\">详细介绍</a></p></li>";
			}));
		}
	}
}
