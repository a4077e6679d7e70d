using System.Linq;
using Contract;
using Xunit;

public class SiteIqiyiTests
{
	private readonly IMovieWebsite website = Stand.Site("爱奇艺");

	[Fact]
	public void ListPagesGiveTheCategoryTwoAPage()
	{
		var page1 = Stand.List(website, "动作片", 1);
		Assert.Equal(new[] { "铁拳风暴", "夜行侠客" }, page1.Select(m => m.Name));
		Assert.Equal(new[] { "极速追击" }, Stand.List(website, "动作片", 2).Select(m => m.Name));
		Movie movie = page1[0];
		// List items give Director and Remarks as well as Actor.
		Assert.Equal(new[] { "/pic/1.jpg", "动作片", "HD", "林志强 王小美", "高清", "陈大文", "http://www.iqiyi.com/dianying/1.html" },
			new[] { movie.Image, movie.Type, movie.State, movie.Actor, movie.Remarks, movie.Director, movie.ContentUrl });
	}

	[Fact]
	public void TheCantoneseFeedIsReadAsJson()
	{
		Movie movie = Stand.List(website, "粤语电影", 1).Single();
		Assert.Equal(new[] { "港湾旧梦", "/pic/5.jpg", "渔港老船长与少年的一段往事。", "标清", "粤语电影", "http://www.iqiyi.com/dianying/5.html", "梁家辉 吴倩", "关文" },
			new[] { movie.Name, movie.Image, movie.Introduce, movie.Remarks, movie.Type, movie.ContentUrl, movie.Actor, movie.Director });
	}

	[Fact]
	public void SearchKeepsTheSelectedType()
	{
		// The last argument selects a type: the keyword finds nothing among films but one series,
		// whose Type is set to the selected type.
		Assert.Empty(website.CollectSearchPage("江南", 1, "电影"));
		Movie movie = website.CollectSearchPage("江南", 1, "电视剧").Single();
		Assert.Equal(new[] { "江南往事", "电视剧", "http://www.iqiyi.com/dianshiju/4.html" }, new[] { movie.Name, movie.Type, movie.ContentUrl });
	}

	[Fact]
	public void ContentPageOfASeriesReadsItsAlbumPage()
	{
		Movie movie = new Movie { ContentUrl = "http://www.iqiyi.com/dianshiju/4.html" };
		website.CollectContentPage(ref movie, movie.ContentUrl);
		// The avlist URL carries the title's number from the content URL, here 4.
		Assert.Equal(new[] { "刘晓 陈红", "王强", "2012", "http://cache.video.qiyi.com/avlist/4/1/2/1/" }, new[] { movie.Actor, movie.Director, movie.Year, movie.PlayUrl });
	}

	[Fact]
	public void ContentPageOfAnAnimationReadsItsAlbumPage()
	{
		Movie movie = new Movie { ContentUrl = "http://www.iqiyi.com/dongman/6.html" };
		website.CollectContentPage(ref movie, movie.ContentUrl);
		// Type is read from the album page as 日本动漫.
		Assert.Equal(new[] { "星野 小光", "日本动漫", "2011", "http://cache.video.qiyi.com/avlist/6/1/2/1/" }, new[] { movie.Actor, movie.Type, movie.Year, movie.PlayUrl });
	}

	[Fact]
	public void ContentPageOfAFilm()
	{
		Movie movie = new Movie { ContentUrl = "http://www.iqiyi.com/dianying/3.html" };
		website.CollectContentPage(ref movie, movie.ContentUrl);
		Assert.Equal(new[] { "2013", "周杰 李娜", "黄飞", "警探追击一伙飞车大盗。", "http://cache.video.qiyi.com/avlist/3/1/2/1/" },
			new[] { movie.Year, movie.Actor, movie.Director, movie.Introduce, movie.PlayUrl });
	}

	[Fact]
	public void PlayPageGivesTheEpisodes()
	{
		Movie movie = new Movie();
		website.CollectPlayPage(ref movie, "http://cache.video.qiyi.com/avlist/6/1/2/1/");
		// The episodes form one 奇艺 source in the usual ===name$$$ PlayList form.
		Assert.Equal("===奇艺$$$第1集$qiyi://6-1$qiyi---第2集$qiyi://6-2$qiyi---", movie.PlayList);
	}
}
