using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Sites
{
	/// <summary>
	/// 迅播影院, www.2tu.cc, in the layout that Website2tu reads.
	/// </summary>
	public static class Site2tu
	{
		/// <summary>
		/// Only list ids 1 and 9 give movies in this stub, two a page, drawn from the shared
		/// catalogue; any other id gives an empty list, unlike the site itself, whose lists showed
		/// its own, larger catalogue.
		/// </summary>
		private static readonly Dictionary<string, string> lists = new Dictionary<string, string> { { "1", "动作片" }, { "9", "国产剧" } };

		public static string Page(string path, NameValueCollection fields)
		{
			Match m = Regex.Match(path, @"^/GvodHtml/(\d+)(?:_(\d+))?\.html$");
			if (m.Success)
				return Frame("", "<div>" + string.Concat(Server.ListPage(lists, m.Groups[1].Value, m.Groups[2].Value).Select(i => Item(i, "<p>导演：" + i.Field("Director") + "</p>"))) + "</div>");
			if (path == "/search.asp")
				return Frame("", "<div>" + string.Concat(Server.SearchPage(fields["searchword"], fields["page"]).Select(i => Item(i, ""))) + "</div>");
			XElement movie = Server.ById(Regex.Match(path, @"^/(?:Html/GP|GvodPlay/|playdata/)(\d+)").Groups[1].Value);
			if (movie == null)
				return null;
			if (path.StartsWith("/Html/GP"))
				return Frame("", "<dl><dt><img src=\"" + movie.Field("Image") + "\" /></dt><dd><ul><li>名称：<span>" + movie.Field("Name")
					+ "</span></li><li>更新：<span>" + movie.Field("UpdateTime") + "</span></li><li>导演：<span>" + movie.Field("Director")
					+ "</span></li><li>年份：<span>" + movie.Field("Year") + "</span></li></ul></dd><dd class=\"cb f14\">" + movie.Field("Introduce")
					+ "</dd></dl><script>var GvodUrls = \"" + ((string)movie.Element("Source") ?? "").Replace("#", "###") + "\";</script>");
			if (path.StartsWith("/GvodPlay/"))
				return Frame("<script type=\"text/javascript\" src=\"/playdata/" + movie.Field("Id") + ".js\"></script>", "");
			return Server.VideoInfoList(movie);
		}

		/// <summary>
		/// The page: /html/body/div[4] holds div[1] (left) and div[2], whose div[2] holds right.
		/// </summary>
		private static string Frame(string left, string right)
		{
			return "<html><head><title>迅播影院</title></head><body><div>top</div><div>nav</div><div>ad</div><div><div>" + left
				+ "</div><div><div>当前位置</div><div>" + right + "</div></div></div></body></html>";
		}

		/// <summary>
		/// One movie of a list (the play link in p[2], after extra) or of a search (in p[1]).
		/// </summary>
		private static string Item(XElement movie, string extra)
		{
			string content = "/Html/GP" + movie.Field("Id") + ".html";
			return "<dl><dt><a href=\"" + content + "\"><img src=\"" + movie.Field("Image") + "\" /><span>" + movie.Field("Remarks")
				+ "</span></a></dt><dd><h3><a href=\"" + content + "\">" + movie.Field("Name") + "</a></h3><ul><li>主演：" + movie.Field("Actor")
				+ "</li><li>状态：" + movie.Field("State") + "</li><li>类型：" + movie.Field("Category") + "</li><li>地区：" + movie.Field("Area")
				+ "</li><li>更新：" + movie.Field("UpdateTime") + "</li></ul>" + extra + "<p><a href=\"/GvodPlay/" + movie.Field("Id")
				+ "-1-1.html\">立即播放</a></p></dd></dl>";
		}
	}
}
