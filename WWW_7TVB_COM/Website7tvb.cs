/*
 * Scrapes one movie website into Movie objects. CollectListPage, and CollectSearchPage through it,
 * turn a list or search page into Movies whose PlayUrl and ContentUrl are relative links prefixed
 * with websiteUrl. CollectContentPage then fills details from ContentUrl, and CollectPlayPage
 * fetches the script named on the play page and turns its episode list into a delimited string
 * with PlayListProcess. The content and play steps test fields the list step sets (Type, PlayUrl,
 * ContentUrl), so a Movie is expected to come from CollectListPage first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using Contract;
using HtmlAgilityPack;


namespace WWW_7TVB_COM
{
    /// <summary>
    /// The MEF export lets a composition container that imports IMovieWebsite find and create this
    /// class.
    /// </summary>
    [Export(typeof(IMovieWebsite))]
    public class Website7tvb : IMovieWebsite, ICollect<Movie>
    {
        string websiteName = "新先影视";
        string websiteUrl = "http://www.7tvb.com";
        string searchUrl = "http://www.7tvb.com/search.asp";
        /// <summary>
        /// Every page fetch and the search-word encoding use this charset, so the page text and the
        /// query both use the same encoding.
        /// </summary>
        string charset = "gb2312";
        /// <summary>
        /// Maps category names to list-page URL templates with a [page] slot. The /list/ and
        /// /yueyu/ URLs differ in layout, and CollectListPage chooses its XPath by checking for the
        /// /yueyu/ path.
        /// </summary>
        Dictionary<string,string> navigation = new Dictionary<string,string>()
        {
            {"动作片","http://www.7tvb.com/list/1'_'[page].html"},
            {"喜剧片","http://www.7tvb.com/list/2'_'[page].html"},
            {"爱情片","http://www.7tvb.com/list/3'_'[page].html"},
            {"科幻片","http://www.7tvb.com/list/4'_'[page].html"},
            {"恐怖片","http://www.7tvb.com/list/5'_'[page].html"},
            {"剧情片","http://www.7tvb.com/list/6'_'[page].html"},
            {"战争片","http://www.7tvb.com/list/7'_'[page].html"},
            {"国产剧","http://www.7tvb.com/list/23'_'[page].html"},
            {"香港剧","http://www.7tvb.com/list/9'_'[page].html"},
            {"台湾剧","http://www.7tvb.com/list/24'_'[page].html"},
            {"欧美剧","http://www.7tvb.com/list/26'_'[page].html"},
            {"韩国剧","http://www.7tvb.com/list/25'_'[page].html"},
            {"日本剧","http://www.7tvb.com/list/27'_'[page].html"},
            {"海外剧","http://www.7tvb.com/list/28'_'[page].html"},
            {"动画片","http://www.7tvb.com/list/31'_'[page].html"},
            {"综艺片","http://www.7tvb.com/list/30'_'[page].html"},
            {"老电影","http://www.7tvb.com/list/32'_'[page].html"},
            {"MTV","http://www.7tvb.com/list/33'_'[page].html"},
            {"动漫电视","http://www.7tvb.com/list/34'_'[page].html"},
            {"粤语电影","http://www.7tvb.com/yueyu/1'-'[page].html"},
            {"粤语电视剧","http://www.7tvb.com/yueyu/2'-'[page].html"},
            {"粤语综艺","http://www.7tvb.com/yueyu/4'-'[page].html"},
            {"粤语动漫","http://www.7tvb.com/yueyu/3'-'[page].html"},
        };
        /// <summary>
        /// The single entry's value, "-1", is what CollectSearchPage puts in the searchtype query
        /// parameter when this choice is used.
        /// </summary>
        Dictionary<string, string> searchType = new Dictionary<string, string>()
        {
            {"全部","-1"}
        };
		public string WebsiteName
        {
            get { return websiteName; }
        }
        public string SearchUrl
        {
            get { return searchUrl; }
        }
        public string WebsiteUrl
        {
            get { return websiteUrl; }
        }
        public string Charset
        {
            get { return charset; }
        }
        public Dictionary<string, string> Navigation
        {
            get { return navigation; }
        }
        public Dictionary<string, string> SearchType
        {
            get { return searchType; }
        }

        /// <summary>
        /// Changes the caller's Movie in place; if the page can't be fetched or the detail block
        /// isn't found, the Movie is left as it was.
        /// </summary>
        public void CollectContentPage(ref Movie m, string url)
        {
            url = CollectTools.UrlCheck(url);
            HtmlDocument doc = new HtmlDocument();
            string html = CollectTools.GetHtml(url, charset);
            if (html != null)
            {
                doc.LoadHtml(html);
                HtmlNode node = doc.DocumentNode.SelectSingleNode("/html[1]/body[1]/div[1]/div[4]/div[1]/div[1]");
                if (node != null)
                {
                    // State is the second space-separated word of the heading, so a heading of
                    // "Title HD" gives "HD".
                    m.State = node.SelectSingleNode("./h1[1]").InnerText.Split(new string[] { " " }, StringSplitOptions.None)[1];
                    m.Introduce = Cutter.CutString(html, "<div class=\"description b mb\">", "</div><!--/Description-->", 0);
                    // A PlayUrl equal to ContentUrl means the list page gave no separate play
                    // link, so one is taken from the page's play list section and made absolute.
                    if (m.ContentUrl == m.PlayUrl)
                    {
                        string playUrl = Cutter.CutString(html,"<a name=\"playlist\"></a>百度影音","</div>",0);
                        playUrl = Cutter.CutString(playUrl, "' href='", "'", 0);
                        m.PlayUrl = websiteUrl + playUrl;
                    }
                    // Keeps a Type already set, for example by CollectListPage, and only reads the
                    // breadcrumb text when Type is empty.
                    if (m.Type == "")
                    {
                        string type = CollectTools.RemoveAllHtml(Cutter.CutString(html,"首页</a>&nbsp;&nbsp;&raquo;&nbsp;&nbsp;","</a>",0));
                        m.Type = type;
                    }
                }
            }
        }
        /// <summary>
        /// Searches by building a search.asp query and parsing it as a list page; since the URL has
        /// no /yueyu/ path, results are read with the second-div XPath.
        /// </summary>
        public List<Movie> CollectSearchPage(string searchWord, object page, object searchType)
        {
            return CollectListPage(searchUrl + "?searchword=" + CollectTools.UrlEncode(searchWord, charset) + "&page=" + page + "&searchtype=" + searchType);
        }
        public List<Movie> CollectListPage(string url)
        {
            url = CollectTools.UrlCheck(url);
            HtmlDocument doc = new HtmlDocument();
            string html = CollectTools.GetHtml(url, charset);
            // The list stays empty when the fetch returns null or the XPath finds no items, so
            // callers get an empty list, not null.
            List<Movie> movies = new List<Movie>();
            if (html != null)
            {
                doc.LoadHtml(html);
                HtmlNodeCollection nodes;
                // /yueyu/ pages have the item list in the first inner div and other pages in the
                // second.
                if (url.IndexOf("www.7tvb.com/yueyu/") > -1)
                {
                    nodes = doc.DocumentNode.SelectNodes("/html[1]/body[1]/div[1]/div[4]/div[1]/div[1]/ul[1]/li");
                }
                else
                {
                    nodes = doc.DocumentNode.SelectNodes("/html[1]/body[1]/div[1]/div[4]/div[1]/div[2]/ul[1]/li");
                }
                if (nodes != null)
                {
                    foreach (HtmlNode node in nodes)
                    {
                        Movie m = new Movie();
                        m.Image = node.SelectSingleNode("./a[1]/img[1]").Attributes["src"].Value;
                        // The type comes from the page-level heading, so every Movie from one page
                        // gets the same Type.
                        m.Type = Cutter.CutString(html,"<h3>影片列表 - ","<span class=\"more\">",0);
                        m.Name = node.SelectSingleNode("./h2[1]/a[1]").InnerText;
                        // Each labelled paragraph is reduced to the text to the right of its
                        // colon; Area uses only the first child of p[2], because the em inside it
                        // holds Year.
                        m.Actor = CollectTools.GetColonRight(node.SelectSingleNode("./p[1]").InnerText);
                        m.Area = CollectTools.GetColonRight(node.SelectSingleNode("./p[2]").ChildNodes[0].InnerText);
                        m.Year = CollectTools.GetColonRight(node.SelectSingleNode("./p[2]/em[1]").InnerText);
                        m.Language = CollectTools.GetColonRight(node.SelectSingleNode("./p[3]").InnerText);
                        m.UpdateTime = CollectTools.GetColonRight(node.SelectSingleNode("./p[4]").InnerText);
                        // Both links are relative hrefs cut from the item's HTML and made absolute
                        // with websiteUrl.
                        m.PlayUrl = websiteUrl + Cutter.CutString(node.InnerHtml, "<p class=\"cpl\"><a href=\"", "\"", 0);
                        m.ContentUrl = websiteUrl + Cutter.CutString(node.InnerHtml, "立即观看</a><a href=\"", "\"", 0);

                        movies.Add(m);
                    }
                }
            }
            return movies;
        }
        public void CollectPlayPage(ref Movie m, string url)
        {
            // Skips the fetch when there is no separate play page: the URL is just the site root,
            // or it is the same as the content page.
            if (url != websiteUrl && url != m.ContentUrl)
            {
                url = CollectTools.UrlCheck(url);
                HtmlDocument doc = new HtmlDocument();
                string html = CollectTools.GetHtml(url, charset);
                if (html != null)
                {
                    doc.LoadHtml(html);
                    // The play page loads its episode data from an external script, so only that
                    // script element's src is read here.
                    HtmlNode node = doc.DocumentNode.SelectSingleNode("/html[1]/body[1]/div[1]/div[4]/div[2]/div[1]/div[1]/script[1]");
                    if (node != null)
                    {
                        string jsUrl = websiteUrl + node.Attributes["src"].Value;
                        string jsHtml = CollectTools.GetHtml(jsUrl, charset);
                        // The list is the string passed to unescape('...') in the script; it is
                        // URL-decoded before it is processed.
                        string playList = Cutter.CutString(jsHtml, "VideoInfoList=unescape('", "'", 0);
                        m.PlayList = PlayListProcess(CollectTools.UrlDecode(playList));
                    }
                }
            }
        }
        /// <summary>
        /// Reads sources separated by "$$$", each holding "name$$episodes" with episodes separated
        /// by "#", and writes "===name$$$" followed by each episode and "---". If
        /// CollectTools.Split splits on the given separator, "A$$e1#e2$$$B$$e3" becomes
        /// "===A$$$e1---e2---===B$$$e3---".
        /// </summary>
        private string PlayListProcess(string playList)
        {
            string[] sources = CollectTools.Split(playList, "$$$");
            StringBuilder sb = new StringBuilder();
            foreach (string source in sources)
            {
                string[] parts = CollectTools.Split(source, "$$");
                string name = parts[0];
                string[] episodes = CollectTools.Split(parts[1], "#");
                sb.Append(string.Format("==={0}$$$",name));
                foreach (string episode in episodes)
                {
                    sb.Append(string.Format("{0}---",episode));
                }
            }
            return sb.ToString();
        }
    }
}
