using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Sites
{
	/// <summary>
	/// 爱奇艺: the hosts that WebsiteIqiyi reads (list., search.video., so., www.iqiyi.com and
	/// cache.video.qiyi.com), in the forms that it reads.
	/// </summary>
	public static class SiteIqiyi
	{
		/// <summary>
		/// Only these three list addresses give movies in this stub, two a page, drawn from the
		/// shared catalogue; any other address gives an empty list, unlike iqiyi itself, whose list
		/// pages span many categories and show many more items a page.
		/// </summary>
		private static readonly Dictionary<string, string> lists = new Dictionary<string, string>
		{
			{ "1/-11---------0--2-1", "动作片" }, { "2/15------------5-1", "国产剧" }, { "4/38------------3-1", "日本动漫" }
		};

		/// <summary>
		/// The site's type of a catalogue category (电影 where none is given), and its path on www.iqiyi.com.
		/// </summary>
		private static readonly Dictionary<string, string> types = new Dictionary<string, string> { { "国产剧", "电视剧" }, { "日本动漫", "动漫" } };

		private static readonly Dictionary<string, string> paths = new Dictionary<string, string> { { "电影", "dianying" }, { "电视剧", "dianshiju" }, { "动漫", "dongman" } };

		public static string Page(string path, NameValueCollection fields)
		{
			path = Uri.UnescapeDataString(path);
			Match m = Regex.Match(path, @"^/www/(\d+/.*)-(\d*)-1---\.html$");
			if (m.Success)
			{
				string ul = "<div><ul>" + string.Concat(Server.ListPage(lists, m.Groups[1].Value, m.Groups[2].Value).Select(movie => "<li><a href=\"" + ContentUrl(movie)
					+ "\"><img src=\"" + movie.Field("Image") + "\" /><span class=\"imgBg1C\">" + movie.Field("State") + "</span></a><a href=\"" + ContentUrl(movie) + "\">"
					+ movie.Field("Name") + "</a><p><span>类型：</span>" + movie.Field("Category") + "</p><p>" + movie.Field("Remarks") + "</p><p><span>主演：</span>"
					+ movie.Field("Actor") + "</p><p><span>导演：</span>" + movie.Field("Director") + "</p></li>")) + "</ul></div>";
				// /html/body/div[3]/div[4], then div[2] four times, holds the list.
				for (int i = 0; i < 4; i++)
					ul = "<div><div></div>" + ul + "</div>";
				return "<html><body><div></div><div></div><div><div></div><div></div><div></div>" + ul + "</div></body></html>";
			}
			m = Regex.Match(path, @"^/category/[^/]+/1/5/(\d*)/25//www//$");
			if (m.Success)
				return "{\"code\":\"A00000\",\"data\":[" + string.Join(",", Server.ListPage(new Dictionary<string, string> { { "", "粤语电影" } }, "", m.Groups[1].Value)
					.Select(movie => "{\"VrsVideoTv.tvName\":\"" + movie.Field("Name") + "\",\"vrsVideoTv.TvBigPic\":\"" + movie.Field("Image") + "\",\"VrsVideoTv.tvDesc\":\""
					+ movie.Field("Introduce") + "\",\"tvFocus\":\"" + movie.Field("Remarks") + "\",\"threeCategory\":\"" + movie.Field("Category")
					+ "\",\"TvApplication.purl\":\"" + ContentUrl(movie) + "\",\"VrsCredits.CreditsName\":\"" + movie.Field("Actor") + "\",\"albumDirector\":\""
					+ movie.Field("Director") + "\"}")) + "]}";
			// The search keeps the movies of the type in the address; the List div holds no div.
			m = Regex.Match(path, @"^/so/q_(.*)_ctg_(.*)_page_(\d+)$");
			if (m.Success)
				return "<html><body><div class=\"List\"><ul>" + string.Concat(Server.SearchPage(m.Groups[1].Value, null).Where(movie => Type(movie) == m.Groups[2].Value)
					.Skip((int.Parse(m.Groups[3].Value) - 1) * 2).Take(2).Select(movie => "<li><a href=\"" + ContentUrl(movie) + "\"><img src=\"" + movie.Field("Image")
					+ "\" /><span>" + movie.Field("State") + "</span><span>" + Type(movie) + "</span></a><a href=\"" + ContentUrl(movie) + "\">" + movie.Field("Name")
					+ "</a></li>")) + "</ul></div></body></html>";
			XElement found = Server.ById(Regex.Match(path, @"^/(?:\w+/\d{8}/a_|avlist/|\w+/)(\d+)").Groups[1].Value);
			if (found == null)
				return null;
			if (path.StartsWith("/avlist/"))
				return "var tvInfoJs={\"data\":{\"vlist\":[" + string.Join(",", found.Elements("Source").Take(1).SelectMany(s => s.Value.Split('#')).Select(e => e.Split('$'))
					.Select(e => "{\"vn\":\"" + e[0] + "\",\"vid\":\"" + e[1] + "\"}")) + "]}};";
			string album = "albumId : \"" + found.Field("Id") + "\", pid : \"1\", ptype : \"2\", \"playerType\":\"flash\"";
			if (Regex.IsMatch(path, @"/\d{8}/"))
				return "<html><body><p><span>" + (Type(found) == "动漫" ? "主角：</span>" + found.Field("Actor") + "</p><p><span>类型：</span> " + found.Field("Category")
					+ " </p><p><span>出品：</span>" : "主演：</span>" + found.Field("Actor") + "</p><p><span>导演：</span>" + found.Field("Director") + "</p><p><span>上映：</span>")
					+ found.Field("Year") + "</p><script>var info = { " + album + " };</script></body></html>";
			if (Type(found) != "电影")
				return "<html><body><script>var tv = {\"tvDesc\":\"" + found.Field("Introduce") + "<a href=\"http://www.iqiyi.com/" + paths[Type(found)] + "/20120101/a_"
					+ found.Field("Id") + ".html\">专辑</a>\",\"tvName\":\"" + found.Field("Name") + "\"};</script></body></html>";
			// A film: /html/body/div[8]/div[1]/div[2]/div[7]/div[1] holds the fields.
			return "<html><body>" + string.Concat(Enumerable.Repeat("<div></div>", 7)) + "<div><div><div></div><div>" + string.Concat(Enumerable.Repeat("<div></div>", 6))
				+ "<div><div><p><span>上映：</span>" + found.Field("Year") + "</p><p><span>主演：</span>" + found.Field("Actor") + "</p><p><span>导演：</span>"
				+ found.Field("Director") + "</p><p id=\"j-descAll\" class=\"wenzi1\">" + found.Field("Introduce") + "</p><script>var info = { " + album
				+ " };</script></div></div></div></div></div></body></html>";
		}

		private static string Type(XElement movie)
		{
			string type;
			return types.TryGetValue(movie.Field("Category"), out type) ? type : "电影";
		}

		private static string ContentUrl(XElement movie)
		{
			return "http://www.iqiyi.com/" + paths[Type(movie)] + "/" + movie.Field("Id") + ".html";
		}
	}
}
