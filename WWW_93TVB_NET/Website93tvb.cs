/*
 * Scrapes one Chinese movie website into Movie objects, and is exported through MEF as an
 * IMovieWebsite. CollectListPage and CollectSearchPage read the same list markup and give shallow
 * Movie records whose ContentUrl is absolute. CollectContentPage then loads that detail page to
 * fill descriptive fields and PlayUrl. CollectPlayPage follows PlayUrl to a script file, whose
 * play-list array PlayListProcess flattens into one delimited string. Every request and the search
 * keyword use the gb2312 charset, and every relative link is prefixed with the site root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Contract;
using HtmlAgilityPack;
using System.ComponentModel.Composition;

namespace WWW_93TVB_NET
{
    /// <summary>
    /// The Export attribute lets a MEF container find this class when it composes IMovieWebsite
    /// parts; the class has no constructor arguments.
    /// </summary>
    [Export(typeof(IMovieWebsite))]
    public class Website93tvb : IMovieWebsite, ICollect<Movie>
    {
        /// <summary>
        /// 网站名称
        /// </summary>
        public string WebsiteName
        {
            get { return websiteName; }
        }
        private string websiteName = "广清影院";


        /// <summary>
        /// 搜索URL
        /// </summary>
        public string SearchUrl
        {
            get { return searchUrl; }
        }
        private string searchUrl = "http://www.93tvb.net/search.asp";


        /// <summary>
        /// 网站URL
        /// </summary>
        public string WebsiteUrl
        {
            get { return websiteUrl; }
        }
        /// <summary>
        /// Relative src and href values from the pages are appended to this root, so it must not
        /// end with a slash.
        /// </summary>
        private string websiteUrl = "http://www.93tvb.net";


        /// <summary>
        /// 数据编码
        /// </summary>
        public string Charset
        {
            get { return charset; }
        }
        /// <summary>
        /// Passed to every GetHtml call and to UrlEncode, so the fetched pages and the search
        /// keyword are decoded and encoded the same way.
        /// </summary>
        private string charset = "gb2312";


        /// <summary>
        /// Keys are category names and values are list-page URLs that keep a literal [page] token;
        /// no code in this class replaces that token.
        /// </summary>
        private Dictionary<string, string> navigation = new Dictionary<string, string>() {
            {"动作片","http://www.93tvb.net/plist/list1'_'[page].html"},
            {"喜剧片","http://www.93tvb.net/plist/list2'_'[page].html"},
            {"爱情片","http://www.93tvb.net/plist/list3'_'[page].html"},
            {"科幻片","http://www.93tvb.net/plist/list4'_'[page].html"},
            {"恐怖片","http://www.93tvb.net/plist/list5'_'[page].html"},
            {"剧情片","http://www.93tvb.net/plist/list6'_'[page].html"},
            {"战争片","http://www.93tvb.net/plist/list14'_'[page].html"},
            {"国产剧","http://www.93tvb.net/plist/list10'_'[page].html"},
            {"香港剧","http://www.93tvb.net/plist/list11'_'[page].html"},
            {"台湾剧","http://www.93tvb.net/plist/list17'_'[page].html"},
            {"欧美剧","http://www.93tvb.net/plist/list12'_'[page].html"},
            {"韩国剧","http://www.93tvb.net/plist/list16'_'[page].html"},
            {"日本剧","http://www.93tvb.net/plist/list13'_'[page].html"},
            {"海外剧","http://www.93tvb.net/plist/list18'_'[page].html"},
            {"动画片","http://www.93tvb.net/plist/list9'_'[page].html"},
            {"综艺片","http://www.93tvb.net/plist/list8'_'[page].html"}
        };
        /// <summary>
        /// 导航栏
        /// </summary>
        public Dictionary<string, string> Navigation
        {
            get { return navigation; }
        }


        /// <summary>
        /// Its one value, "-1", has the form CollectSearchPage writes into the searchtype query
        /// parameter.
        /// </summary>
        private Dictionary<string, string> searchType = new Dictionary<string, string> { { "全部", "-1" } };
        /// <summary>
        /// 搜索类型
        /// </summary>
        public Dictionary<string, string> SearchType
        {
            get { return searchType; }
        }


        /// <summary>
        /// 采集内容页
        /// </summary>
        /// <param name="m">影片实体</param>
        /// <param name="url">内容页URL</param>
        public void CollectContentPage(ref Movie m, string url)
        {

            url = CollectTools.UrlCheck(url);
            HtmlDocument doc = new HtmlDocument();
            string html = CollectTools.GetHtml(url, charset);
            // A null download leaves m unchanged, so callers keep whatever the list or search page
            // already set.
            if (html != null)
            {
                doc.LoadHtml(html);
                // The absolute XPath ties parsing to the current page layout; if the layout
                // differs, the node is null and no field is set.
                HtmlNode node = doc.DocumentNode.SelectSingleNode("/html[1]/body[1]/div[1]/div[5]/div[1]/div[1]/div[1]");
                if (node != null)
                {
                    // Paragraph positions map to fields: p[1] State, p[2] Type, p[4] Area and p[5]
                    // UpdateTime; p[3] is not read here.
                    m.UpdateTime = CollectTools.GetColonRight(node.SelectSingleNode("./p[5]").InnerText);
                    m.Type = CollectTools.GetColonRight(node.SelectSingleNode("./p[2]").InnerText);
                    m.State = CollectTools.GetColonRight(node.SelectSingleNode("./p[1]").InnerText);
                    m.Area = CollectTools.GetColonRight(node.SelectSingleNode("./p[4]").InnerText);
                    // The description is cut from the raw HTML text rather than the parsed
                    // document, then stripped of tags.
                    m.Introduce = CollectTools.RemoveAllHtml(Cutter.CutString(html, "<div class=\"des\">", "</div>", 0));
                    // The first play link becomes PlayUrl. Its href is relative, so the site root
                    // is prefixed; a page without play links gives the site root, which
                    // CollectPlayPage skips.
                    m.PlayUrl = websiteUrl + doc.DocumentNode.SelectSingleNode("/html[1]/body[1]/div[1]/div[5]/div[1]/div[3]/ul[1]/li[1]/a[1]")?.Attributes["href"].Value;
                }
            }
        }


        /// <summary>
        /// 采集搜索结果
        /// </summary>
        /// <param name="searchWord">检索的关键字</param>
        /// <param name="page">当前页数</param>
        /// <param name="searchType">按条件检索</param>
        /// <returns>返回搜索结果页集合</returns>
        public List<Movie> CollectSearchPage(string searchWord, object page, object searchType)
        {
            HtmlDocument doc = new HtmlDocument();
            // For example, page 2 and type "-1" build search.asp?searchword=<gb2312-encoded
            // word>&page=2&searchtype=-1; both object arguments are turned into text by string
            // concatenation.
            string html = CollectTools.GetHtml(searchUrl + "?searchword=" + CollectTools.UrlEncode(searchWord, charset) + "&page=" + page + "&searchtype=" + searchType, charset);
            List<Movie> movies = new List<Movie>();
            if (html != null)
            {
                doc.LoadHtml(html);
                HtmlNodeCollection nodes = doc.DocumentNode.SelectNodes("/html[1]/body[1]/div[1]/div[5]/ul[1]/li");
                if (nodes != null)
                {
                    foreach (HtmlNode node in nodes)
                    {
                        // An item without its image or its paragraphs is skipped.
                        if (node.SelectSingleNode("./a[1]/img[1]") == null || node.SelectSingleNode("./p[3]") == null)
                            continue;
                        Movie m = new Movie();
                        m.Image = websiteUrl + node.SelectSingleNode("./a[1]/img[1]").Attributes["src"].Value;
                        m.Name = node.SelectSingleNode("./h4[1]/a[1]").InnerText;
                        // Name keeps the full title text, while Language holds only the part
                        // between the parentheses in that same text.
                        m.Language = Cutter.CutString(node.SelectSingleNode("./h4[1]/a[1]").InnerText, "(", ")", 0);
                        m.Actor = CollectTools.GetColonRight(node.SelectSingleNode("./p[1]").InnerText);
                        // Search items take p[3] as UpdateTime, whereas CollectListPage reads the
                        // same position as Year.
                        m.UpdateTime = CollectTools.GetColonRight(node.SelectSingleNode("./p[3]").InnerText);
                        m.ContentUrl = websiteUrl + node.SelectSingleNode("./h4[1]/a[1]").Attributes["href"].Value;
                        movies.Add(m);
                    }
                }
            }
            return movies;
        }
        /// <summary>
        /// 采集列表页
        /// </summary>
        /// <param name="url">列表页URL</param>
        /// <returns>返回列表页集合</returns>
        public List<Movie> CollectListPage(string url)
        {
            url = CollectTools.UrlCheck(url);
            HtmlDocument doc = new HtmlDocument();
            string html = CollectTools.GetHtml(url, charset);
            List<Movie> movies = new List<Movie>();
            if (html != null)
            {
                doc.LoadHtml(html);
                // Same list XPath as CollectSearchPage, but these items are not checked for
                // missing children before they are read.
                HtmlNodeCollection nodes = doc.DocumentNode.SelectNodes("/html[1]/body[1]/div[1]/div[5]/ul[1]/li");
                if (nodes != null)
                {
                    foreach (HtmlNode node in nodes)
                    {
                        Movie m = new Movie();

                        m.Image = websiteUrl + node.SelectSingleNode("./a[1]/img[1]").Attributes["src"].Value;
                        // The category comes from the page heading, so every Movie from one list
                        // page gets the same Type.
                        m.Type = doc.DocumentNode.SelectSingleNode("/html[1]/body[1]/div[1]/div[5]/h3[1]/a[2]").InnerText;
                        m.Name = node.SelectSingleNode("./h4[1]/a[1]").InnerText;
                        m.Language = Cutter.CutString(node.SelectSingleNode("./h4[1]/a[1]").InnerText, "(", ")", 0);
                        m.Actor = CollectTools.GetColonRight(node.SelectSingleNode("./p[1]").InnerText);
                        // The second paragraph can hold markup, so HTML is removed after the colon
                        // split.
                        m.State = CollectTools.RemoveAllHtml(CollectTools.GetColonRight(node.SelectSingleNode("./p[2]").InnerText));
                        m.Year = CollectTools.GetColonRight(node.SelectSingleNode("./p[3]").InnerText);
                        m.ContentUrl = websiteUrl + node.SelectSingleNode("./h4[1]/a[1]").Attributes["href"].Value;

                        movies.Add(m);
                    }
                }
            }
            return movies;

        }


        /// <summary>
        /// 采集播放页
        /// </summary>
        /// <param name="m">影片实体</param>
        /// <param name="url">播放页URL</param>
        public void CollectPlayPage(ref Movie m, string url)
        {
            // Skips the fetch when url is only the site root, which CollectContentPage produces
            // when no play link exists, or when it points back to the content page.
            if (url != websiteUrl && url != m.ContentUrl)
            {
                url = CollectTools.UrlCheck(url);
                HtmlDocument doc = new HtmlDocument();
                string html = CollectTools.GetHtml(url, charset);

                if (html != null)
                {
                    doc.LoadHtml(html);
                    // The first script inside the player container points to a file that holds the
                    // play-list data.
                    HtmlNode node = doc.DocumentNode.SelectSingleNode("/html[1]/body[1]/div[1]/div[5]/div[1]/div[1]/div[1]/script[1]");
                    if (node != null)
                    {
                        string jsUrl = websiteUrl + node.Attributes["src"].Value;
                        string jsHtml = CollectTools.GetHtml(jsUrl, charset);
                        // Only the array body between "VideoListJson=[" and "],urlinfo" is kept; a
                        // failed request gives an empty list.
                        string playList = Cutter.CutString(jsHtml ?? string.Empty, "VideoListJson=[", "],urlinfo", 0);
                        // The cut array text is converted with ToGB2312 before it is flattened.
                        m.PlayList = PlayListProcess(CollectTools.ToGB2312(playList));
                    }
                }
            }
        }
        /// <summary>
        /// Splits on "]]" into one piece per source and writes ===name$$$ followed by one url---
        /// entry per address; for example, the piece ['srcA',['u1','u2' becomes
        /// ===srcA$$$u1---u2---.
        /// </summary>
        private string PlayListProcess(string playList)
        {
            string[] sources = CollectTools.Split(playList, "]]");
            StringBuilder sbAll = new StringBuilder();
            foreach (string source in sources)
            {
                // The text before ",[" is the source name and the text after it is the URL list; a
                // piece without it is a source with no URLs.
                string[] parts = CollectTools.Split(source, ",[");
                // Quotes and opening brackets are removed so that only the bare source name is
                // left.
                sbAll.Append(string.Format("==={0}$$$", parts[0].Replace("'", "").Replace("[", "")));
                string[] urls = parts.Length > 1 ? CollectTools.Split(parts[1], "','") : new string[0];
                foreach (string url in urls)
                {
                    // Quotes left at the start of the first URL and the end of the last URL, after
                    // splitting on "','", are removed here.
                    sbAll.Append(string.Format("{0}---", url.Replace("'", "")));
                }

            }
            return sbAll.ToString();


        }
    }
}
