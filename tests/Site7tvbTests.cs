using System.Linq;
using Contract;
using Xunit;

public class Site7tvbTests
{
	private readonly IMovieWebsite website = Stand.Site("新先影视");

	[Fact]
	public void ListPagesGiveTheCategoryTwoAPage()
	{
		var page1 = Stand.List(website, "动作片", 1);
		Assert.Equal(new[] { "铁拳风暴", "夜行侠客" }, page1.Select(m => m.Name));
		Assert.Equal(new[] { "极速追击" }, Stand.List(website, "动作片", 2).Select(m => m.Name));
		Movie movie = page1[0];
		// List items here give PlayUrl directly, as a play page ending in -0-0.html.
		Assert.Equal(new[] { "动作片", "林志强 王小美", "香港", "2012", "粤语", "2013-01-05", "http://www.7tvb.com/play/1-0-0.html", "http://www.7tvb.com/detail/1.html" },
			new[] { movie.Type, movie.Actor, movie.Area, movie.Year, movie.Language, movie.UpdateTime, movie.PlayUrl, movie.ContentUrl });
	}

	[Fact]
	public void TheCantoneseListLeavesPlayLinkAndTypeToTheContentPage()
	{
		Movie movie = Stand.List(website, "粤语电影", 1).Single();
		// On this list Type is empty and PlayUrl holds the content page address. The content page
		// then fills Type with the category name and replaces PlayUrl with the play link.
		Assert.Equal(new[] { "港湾旧梦", "", "http://www.7tvb.com/detail/5.html" }, new[] { movie.Name, movie.Type, movie.PlayUrl });
		website.CollectContentPage(ref movie, movie.ContentUrl);
		Assert.Equal(new[] { "粤语电影", "http://www.7tvb.com/play/5-0-0.html" }, new[] { movie.Type, movie.PlayUrl });
	}

	[Fact]
	public void SearchIsReadByTheListParser()
	{
		Movie movie = website.CollectSearchPage("江南", 1, "-1").Single();
		// Search results carry the play link just as list items do.
		Assert.Equal(new[] { "江南往事", "http://www.7tvb.com/play/4-0-0.html" }, new[] { movie.Name, movie.PlayUrl });
	}

	[Fact]
	public void ContentPageGivesStateAndIntroductionAndKeepsTheListsType()
	{
		Movie movie = new Movie { Type = "动作片", ContentUrl = "http://www.7tvb.com/detail/2.html", PlayUrl = "http://www.7tvb.com/play/2-0-0.html" };
		website.CollectContentPage(ref movie, movie.ContentUrl);
		// The Type and PlayUrl already set by the list survive the content page, which adds State
		// and Introduce.
		Assert.Equal(new[] { "BD", "古城之中，一位侠客夜夜行侠仗义。", "动作片", "http://www.7tvb.com/play/2-0-0.html" }, new[] { movie.State, movie.Introduce, movie.Type, movie.PlayUrl });
	}

	[Fact]
	public void PlayPageGivesEverySourceAndEntry()
	{
		Movie movie = new Movie();
		website.CollectPlayPage(ref movie, "http://www.7tvb.com/play/4-0-0.html");
		Assert.Equal("===快播$$$第1集$qvod://4-1.rmvb$qvod---第2集$qvod://4-2.rmvb$qvod---===百度影音$$$第1集$bdhd://4-1.rmvb$bdhd---第2集$bdhd://4-2.rmvb$bdhd---", movie.PlayList);
	}
}
