using System.Linq;
using Contract;
using Xunit;

public class Site93tvbTests
{
	private readonly IMovieWebsite website = Stand.Site("广清影院");

	[Fact]
	public void ListPagesGiveTheCategoryTwoAPage()
	{
		var page1 = Stand.List(website, "动作片", 1);
		Assert.Equal(new[] { "铁拳风暴(粤语)", "夜行侠客(国语)" }, page1.Select(m => m.Name));
		Assert.Equal(new[] { "极速追击(英语)" }, Stand.List(website, "动作片", 2).Select(m => m.Name));
		Movie movie = page1[0];
		// Image comes back as an absolute URL here.
		Assert.Equal(new[] { "http://www.93tvb.net/pic/1.jpg", "动作片", "粤语", "林志强 王小美", "HD", "2012", "http://www.93tvb.net/movie/1.html" },
			new[] { movie.Image, movie.Type, movie.Language, movie.Actor, movie.State, movie.Year, movie.ContentUrl });
	}

	[Fact]
	public void SearchItemsGiveTheUpdateTime()
	{
		Movie movie = website.CollectSearchPage("江南", 1, "-1").Single();
		// Search items give UpdateTime but leave Year null, not empty.
		Assert.Equal(new[] { "江南往事(国语)", "2013-01-02", null }, new[] { movie.Name, movie.UpdateTime, movie.Year });
	}

	[Fact]
	public void ContentPageGivesTheDetailsAndTheFirstPlayLink()
	{
		Movie movie = new Movie();
		website.CollectContentPage(ref movie, "http://www.93tvb.net/movie/4.html");
		// PlayUrl is the first play link found on the content page.
		Assert.Equal(new[] { "更新至2集", "国产剧", "大陆", "2013-01-02", "江南小镇上两家人的三代恩怨。", "http://www.93tvb.net/play/4-1-1.html" },
			new[] { movie.State, movie.Type, movie.Area, movie.UpdateTime, movie.Introduce, movie.PlayUrl });
		// A title with no play links yet gives the site root, which CollectPlayPage skips.
		movie = new Movie();
		website.CollectContentPage(ref movie, "http://www.93tvb.net/movie/7.html");
		Assert.Equal(new[] { "预告", "http://www.93tvb.net" }, new[] { movie.State, movie.PlayUrl });
	}

	[Fact]
	public void PlayPageGivesEverySourceAndEntry()
	{
		Movie movie = new Movie { ContentUrl = "http://www.93tvb.net/movie/2.html" };
		website.CollectPlayPage(ref movie, "http://www.93tvb.net/play/2-1-1.html");
		// This title has one source with two entries, so PlayList holds a single === section.
		Assert.Equal("===快播$$$上集$qvod://2-1.rmvb$qvod---下集$qvod://2-2.rmvb$qvod---", movie.PlayList);
	}
}
