using System.Collections.Specialized;
using System.Linq;
using Contract;
using Xunit;

public class Site2tuTests
{
	private readonly IMovieWebsite website = Stand.Site("迅播影院");

	[Fact]
	public void ListPagesGiveTheCategoryTwoAPage()
	{
		// The category holds three titles at two a page, so page 2 has one.
		var page1 = Stand.List(website, "动作片", 1);
		Assert.Equal(new[] { "铁拳风暴", "夜行侠客" }, page1.Select(m => m.Name));
		Assert.Equal(new[] { "极速追击" }, Stand.List(website, "动作片", 2).Select(m => m.Name));
		Movie movie = page1[0];
		// Image stays a relative path, while both page links come back absolute.
		Assert.Equal(new[] { "动作片", "HD", "高清", "林志强 王小美", "香港", "2013-01-05", "/pic/1.jpg", "http://www.2tu.cc/Html/GP1.html", "http://www.2tu.cc/GvodPlay/1-1-1.html" },
			new[] { movie.Type, movie.State, movie.Remarks, movie.Actor, movie.Area, movie.UpdateTime, movie.Image, movie.ContentUrl, movie.PlayUrl });
		Assert.Empty(Stand.List(website, "喜剧片", 1));
	}

	[Fact]
	public void SearchFindsTheNameAndItsPlayLink()
	{
		Movie movie = website.CollectSearchPage("江南", 1, "-1").Single();
		Assert.Equal("江南往事", movie.Name);
		Assert.Equal("http://www.2tu.cc/GvodPlay/4-1-1.html", movie.PlayUrl);
		// A search page past the last result is empty, not null.
		Assert.Empty(website.CollectSearchPage("江南", 2, "-1"));
	}

	[Fact]
	public void ContentPageGivesTheDetailsAndTheDownloadList()
	{
		Movie movie = new Movie { ContentUrl = "http://www.2tu.cc/Html/GP2.html" };
		website.CollectContentPage(ref movie, movie.ContentUrl);
		// DownloadList holds one name$url$qvod entry per file, each ended by ---.
		Assert.Equal(new[] { "2013-01-04", "2011", "古城之中，一位侠客夜夜行侠仗义。", "上集$qvod://2-1.rmvb$qvod---下集$qvod://2-2.rmvb$qvod---" },
			new[] { movie.UpdateTime, movie.Year, movie.Introduce, movie.DownloadList });
	}

	[Fact]
	public void PlayPageGivesEverySourceAndEntry()
	{
		Movie movie = new Movie();
		website.CollectPlayPage(ref movie, "http://www.2tu.cc/GvodPlay/4-1-1.html");
		// Each play source opens with ===name$$$ and lists its entries in the DownloadList form.
		Assert.Equal("===快播$$$第1集$qvod://4-1.rmvb$qvod---第2集$qvod://4-2.rmvb$qvod---===百度影音$$$第1集$bdhd://4-1.rmvb$bdhd---第2集$bdhd://4-2.rmvb$bdhd---", movie.PlayList);
	}

	[Fact]
	public void GetHtmlAndGetHtmlPostGiveThePageOrNull()
	{
		Assert.Contains("铁拳风暴", CollectTools.GetHtml("http://www.2tu.cc/GvodHtml/1.html", "gb2312"));
		// A missing page or an unknown host gives null rather than an exception.
		Assert.Null(CollectTools.GetHtml("http://www.2tu.cc/none.html", "gb2312"));
		NameValueCollection form = new NameValueCollection { { "searchword", "x" }, { "page", "1" } };
		Assert.Contains("迅播影院", CollectTools.GetHtmlPost("http://www.2tu.cc/search.asp", form, "gb2312"));
		Assert.Null(CollectTools.GetHtmlPost("http://www.none.cc/search.asp", form, "gb2312"));
	}
}
