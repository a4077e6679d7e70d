using System.Linq;
using Contract;
using Xunit;

public class Site370kanTests
{
	private readonly IMovieWebsite website = Stand.Site("370看看");

	[Fact]
	public void ListPagesGiveTheCategoryTwoAPage()
	{
		var page1 = Stand.List(website, "动作片", 1);
		Assert.Equal(new[] { "铁拳风暴", "夜行侠客" }, page1.Select(m => m.Name));
		Assert.Equal(new[] { "极速追击" }, Stand.List(website, "动作片", 2).Select(m => m.Name));
		Movie movie = page1[1];
		Assert.Equal(new[] { "/pic/2.jpg", "http://www.370kan.com/kan/2.html", "赵云飞", "动作片", "2013-01-04" },
			new[] { movie.Image, movie.ContentUrl, movie.Actor, movie.Type, movie.UpdateTime });
	}

	[Fact]
	public void SearchIsReadByTheListParser()
	{
		Assert.Equal("江南往事", website.CollectSearchPage("江南", 1, "-1").Single().Name);
	}

	[Fact]
	public void ContentPageGivesTheDetailsAndThePlayLink()
	{
		Movie movie = new Movie();
		website.CollectContentPage(ref movie, "http://www.370kan.com/kan/3.html");
		// Here PlayUrl comes from the content page, which also gives Language and Remarks.
		Assert.Equal(new[] { "2013", "美国", "2013-01-03", "英语", "抢先", "警探追击一伙飞车大盗。", "http://www.370kan.com/play/3.html" },
			new[] { movie.Year, movie.Area, movie.UpdateTime, movie.Language, movie.Remarks, movie.Introduce, movie.PlayUrl });
	}

	[Fact]
	public void PlayPageTurnsTheEscapedJsonBack()
	{
		Movie movie = new Movie();
		website.CollectPlayPage(ref movie, "http://www.370kan.com/play/4.html");
		Assert.Equal("===快播$$$第1集$qvod://4-1.rmvb$qvod---第2集$qvod://4-2.rmvb$qvod---===百度影音$$$第1集$bdhd://4-1.rmvb$bdhd---第2集$bdhd://4-2.rmvb$bdhd---", movie.PlayList);
	}
}
