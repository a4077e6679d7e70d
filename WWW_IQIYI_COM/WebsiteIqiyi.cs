/*
 * Scrapes movie, TV-series and animation listings from one video site into Contract Movie objects,
 * and is exported through MEF as an IMovieWebsite plugin. The fixed fields describe the site: its
 * name, home and search addresses, the page charset, category list-page templates and search
 * categories. Callers get Movie lists from CollectListPage or CollectSearchPage, fill in details
 * with CollectContentPage, and fill the episode list with CollectPlayPage. CollectContentPage
 * builds the PlayUrl field; CollectPlayPage reads the bracketed vn/vid records of whatever page it
 * is given and writes PlayList. Every method fetches through CollectTools.GetHtml and treats a
 * null result as a failed fetch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Text;
using HtmlAgilityPack;
using Contract;

namespace WWW_IQIYI_COM
{
    /// <summary>
    /// MEF's Export attribute publishes the class under the IMovieWebsite contract, so a
    /// composition container can find it without a direct reference. The class also implements
    /// ICollect&lt;Movie&gt;, which supplies the four Collect methods below.
    /// </summary>
    [Export(typeof(IMovieWebsite))]
    public class WebsiteIqiyi : IMovieWebsite, ICollect<Movie>
    {
        private string websiteName = "爱奇艺";
        private string websiteUrl = "http://www.iqiyi.com";
        /// <summary>
        /// CollectSearchPage appends "q_", the encoded keyword, "_ctg_", the category and "_page_"
        /// plus the page number to this base.
        /// </summary>
        private string searchUrl = "http://so.iqiyi.com/so/";
        /// <summary>
        /// Used to decode every fetched page and to URL-encode the search keyword, so both sides of
        /// a request use one encoding.
        /// </summary>
        private string charset = "utf-8";

        /// <summary>
        /// Maps category labels to list-page URL templates. "[page]" is a placeholder that nothing
        /// in this class replaces; CollectListPage fetches whatever URL it is given. The collection
        /// initializer calls Add, so a repeated key would throw ArgumentException when the object
        /// is built. One entry points at the search.video host rather than list.iqiyi.com, and
        /// CollectListPage parses that kind of URL as a JSON feed.
        /// </summary>
        private Dictionary<string, string> navigation = new Dictionary<string, string>
        {
        {"动作片", "http://list.iqiyi.com/www/1/-11---------0--2-1-[page]-1---.html"},
        {"喜剧片", "http://list.iqiyi.com/www/1/-8---------0--2-1-[page]-1---.html"},
        {"爱情片", "http://list.iqiyi.com/www/1/-6---------0--2-1-[page]-1---.html"},
        {"科幻片", "http://list.iqiyi.com/www/1/-9---------0--2-1-[page]-1---.html"},
        {"恐怖片", "http://list.iqiyi.com/www/1/-10---------0--2-1-[page]-1---.html"},
        {"剧情片", "http://list.iqiyi.com/www/1/-127---------0--2-1-[page]-1---.html"},
        {"战争片", "http://list.iqiyi.com/www/1/-7---------0--2-1-[page]-1---.html"},
        {"枪战片", "http://list.iqiyi.com/www/1/-131---------0--2-1-[page]-1---.html"},
        {"魔幻片", "http://list.iqiyi.com/www/1/-129---------0--2-1-[page]-1---.html"},
        {"青春片", "http://list.iqiyi.com/www/1/-130---------0--2-1-[page]-1---.html"},
        {"灾难片", "http://list.iqiyi.com/www/1/-14---------0--2-1-[page]-1---.html"},
        {"悲剧片", "http://list.iqiyi.com/www/1/-13---------0--2-1-[page]-1---.html"},
        {"艺术片", "http://list.iqiyi.com/www/1/-133---------0--2-1-[page]-1---.html"},
        {"传记片", "http://list.iqiyi.com/www/1/-132---------0--2-1-[page]-1---.html"},
        {"动画片", "http://list.iqiyi.com/www/1/-12---------0--2-1-[page]-1---.html"},
        {"犯罪片", "http://list.iqiyi.com/www/1/-291---------0--2-1-[page]-1---.html"},
        {"伦理片", "http://list.iqiyi.com/www/1/-288---------0--2-1-[page]-1---.html"},
        {"悬疑片", "http://list.iqiyi.com/www/1/-289---------0--2-1-[page]-1---.html"},
        {"运动片", "http://list.iqiyi.com/www/1/-295---------0--2-1-[page]-1---.html"},
        {"其它片", "http://list.iqiyi.com/www/1/-134---------0--2-1-[page]-1---.html"},
        {"华语片", "http://list.iqiyi.com/www/1/1----------0--2-1-[page]-1---.html"},
        {"美国片", "http://list.iqiyi.com/www/1/2----------0--2-1-[page]-1---.html"},
        {"欧洲片", "http://list.iqiyi.com/www/1/3----------0--2-1-[page]-1---.html"},
        {"韩国片", "http://list.iqiyi.com/www/1/4----------0--2-1-[page]-1---.html"},
        {"日本片", "http://list.iqiyi.com/www/1/308----------0--2-1-[page]-1---.html"},
        {"泰国片", "http://list.iqiyi.com/www/1/1115----------0--2-1-[page]-1---.html"},
        {"粤语电影", "http://search.video.iqiyi.com/category/_E7_94_B5_E5_BD_B1_20_E7_B2_A4_E8_AF_AD/1/5/[page]/25//www//"},

        {"国产剧", "http://list.iqiyi.com/www/2/15------------5-1-[page]-1---.html"},
        {"香港剧", "http://list.iqiyi.com/www/2/16------------5-1-[page]-1---.html"},
        {"台湾剧", "http://list.iqiyi.com/www/2/1117------------5-1-[page]-1---.html"},
        {"韩国剧", "http://list.iqiyi.com/www/2/17------------5-1-[page]-1---.html"},
        {"日本剧", "http://list.iqiyi.com/www/2/309------------5-1-[page]-1---.html"},
        {"欧美剧", "http://list.iqiyi.com/www/2/18------------5-1-[page]-1---.html"},
        {"泰国剧", "http://list.iqiyi.com/www/2/1114------------5-1-[page]-1---.html"},
        {"其它剧", "http://list.iqiyi.com/www/2/19------------5-1-[page]-1---.html"},
        {"战争剧", "http://list.iqiyi.com/www/2/-22-----------5-1-[page]-1---.html"},
        {"言情剧", "http://list.iqiyi.com/www/2/-20-----------5-1-[page]-1---.html"},
        {"古装剧", "http://list.iqiyi.com/www/2/-24-----------5-1-[page]-1---.html"},
        {"武侠剧", "http://list.iqiyi.com/www/2/-23-----------5-1-[page]-1---.html"},
        {"偶像剧", "http://list.iqiyi.com/www/2/-30-----------5-1-[page]-1---.html"},
        {"谍战剧", "http://list.iqiyi.com/www/2/-290-----------5-1-[page]-1---.html"},
        {"刑侦剧", "http://list.iqiyi.com/www/2/-31-----------5-1-[page]-1---.html"},
        {"宫廷剧", "http://list.iqiyi.com/www/2/-139-----------5-1-[page]-1---.html"},
        {"都市剧", "http://list.iqiyi.com/www/2/-28-----------5-1-[page]-1---.html"},
        {"喜剧剧", "http://list.iqiyi.com/www/2/-135-----------5-1-[page]-1---.html"},
        {"现代剧", "http://list.iqiyi.com/www/2/-26-----------5-1-[page]-1---.html"},
        {"悬疑剧", "http://list.iqiyi.com/www/2/-32-----------5-1-[page]-1---.html"},
        {"伦理剧", "http://list.iqiyi.com/www/2/-35-----------5-1-[page]-1---.html"},
        {"神话剧", "http://list.iqiyi.com/www/2/-145-----------5-1-[page]-1---.html"},
        {"生话剧", "http://list.iqiyi.com/www/2/-136-----------5-1-[page]-1---.html"},
        {"历史剧", "http://list.iqiyi.com/www/2/-21-----------5-1-[page]-1---.html"},
        {"年代剧", "http://list.iqiyi.com/www/2/-27-----------5-1-[page]-1---.html"},
        {"农村剧", "http://list.iqiyi.com/www/2/-29-----------5-1-[page]-1---.html"},
        {"革命剧", "http://list.iqiyi.com/www/2/-142-----------5-1-[page]-1---.html"},
        {"励志剧", "http://list.iqiyi.com/www/2/-147-----------5-1-[page]-1---.html"},
        {"罪案剧", "http://list.iqiyi.com/www/2/-149-----------5-1-[page]-1---.html"},
        {"穿越剧", "http://list.iqiyi.com/www/2/-148-----------5-1-[page]-1---.html"},
        {"情景剧", "http://list.iqiyi.com/www/2/-33-----------5-1-[page]-1---.html"},
        {"商战剧", "http://list.iqiyi.com/www/2/-140-----------5-1-[page]-1---.html"},
        {"传记剧", "http://list.iqiyi.com/www/2/-25-----------5-1-[page]-1---.html"},
        {"科幻剧", "http://list.iqiyi.com/www/2/-34-----------5-1-[page]-1---.html"},
        {"反腐剧", "http://list.iqiyi.com/www/2/-146-----------5-1-[page]-1---.html"},
        {"主旋律剧", "http://list.iqiyi.com/www/2/-137-----------5-1-[page]-1---.html"},
        {"青少剧", "http://list.iqiyi.com/www/2/-144-----------5-1-[page]-1---.html"},
        {"名著剧", "http://list.iqiyi.com/www/2/-143-----------5-1-[page]-1---.html"},
        {"儿童剧", "http://list.iqiyi.com/www/2/-36-----------5-1-[page]-1---.html"},
        {"戏说剧", "http://list.iqiyi.com/www/2/-141-----------5-1-[page]-1---.html"},
        {"反恐剧", "http://list.iqiyi.com/www/2/-150-----------5-1-[page]-1---.html"},

        {"搞笑动漫", "http://list.iqiyi.com/www/4/-51-----------3-1-[page]-1---.html"},
        {"真人动漫", "http://list.iqiyi.com/www/4/-300-----------3-1-[page]-1---.html"},
        {"魔幻动漫", "http://list.iqiyi.com/www/4/-55-----------3-1-[page]-1---.html"},
        {"冒险动漫", "http://list.iqiyi.com/www/4/-48-----------3-1-[page]-1---.html"},
        {"言情动漫", "http://list.iqiyi.com/www/4/-52-----------3-1-[page]-1---.html"},
        {"亲子动漫", "http://list.iqiyi.com/www/4/-316-----------3-1-[page]-1---.html"},
        {"益智动漫", "http://list.iqiyi.com/www/4/-298-----------3-1-[page]-1---.html"},
        {"童话动漫", "http://list.iqiyi.com/www/4/-299-----------3-1-[page]-1---.html"},
        {"励志动漫", "http://list.iqiyi.com/www/4/-297-----------3-1-[page]-1---.html"},
        {"科幻动漫", "http://list.iqiyi.com/www/4/-56-----------3-1-[page]-1---.html"},
        {"热血动漫", "http://list.iqiyi.com/www/4/-42-----------3-1-[page]-1---.html"},
        {"剧情动漫", "http://list.iqiyi.com/www/4/-59-----------3-1-[page]-1---.html"},
        {"竞技动漫", "http://list.iqiyi.com/www/4/-49-----------3-1-[page]-1---.html"},
        {"都市动漫", "http://list.iqiyi.com/www/4/-54-----------3-1-[page]-1---.html"},
        {"神话动漫", "http://list.iqiyi.com/www/4/-301-----------3-1-[page]-1---.html"},
        {"古代动漫", "http://list.iqiyi.com/www/4/-45-----------3-1-[page]-1---.html"},
        {"原创动漫", "http://list.iqiyi.com/www/4/-1092-----------3-1-[page]-1---.html"},
        {"怀旧动漫", "http://list.iqiyi.com/www/4/-1309-----------3-1-[page]-1---.html"},
        {"动作动漫", "http://list.iqiyi.com/www/4/-41-----------3-1-[page]-1---.html"},
        {"宠物动漫", "http://list.iqiyi.com/www/4/-61-----------3-1-[page]-1---.html"},
        {"校园动漫", "http://list.iqiyi.com/www/4/-53-----------3-1-[page]-1---.html"},
        {"未来动漫", "http://list.iqiyi.com/www/4/-46-----------3-1-[page]-1---.html"},
        {"体育动漫", "http://list.iqiyi.com/www/4/-50-----------3-1-[page]-1---.html"},
        {"青春动漫", "http://list.iqiyi.com/www/4/-302-----------3-1-[page]-1---.html"},
        {"教育动漫", "http://list.iqiyi.com/www/4/-1108-----------3-1-[page]-1---.html"},
        {"机战动漫", "http://list.iqiyi.com/www/4/-43-----------3-1-[page]-1---.html"},
        {"侦探动漫", "http://list.iqiyi.com/www/4/-47-----------3-1-[page]-1---.html"},
        {"战争动漫", "http://list.iqiyi.com/www/4/-44-----------3-1-[page]-1---.html"},
        {"动画电影", "http://list.iqiyi.com/www/4/-1096-----------3-1-[page]-1---.html"},
        {"传媒大学作品", "http://list.iqiyi.com/www/4/-1094-----------3-1-[page]-1---.html"},
        {"大陆动漫", "http://list.iqiyi.com/www/4/37------------3-1-[page]-1---.html"},
        {"日本动漫", "http://list.iqiyi.com/www/4/38------------3-1-[page]-1---.html"},
        {"美国动漫", "http://list.iqiyi.com/www/4/39------------3-1-[page]-1---.html"},
        {"法国动漫", "http://list.iqiyi.com/www/4/1105------------3-1-[page]-1---.html"},
        {"韩国动漫", "http://list.iqiyi.com/www/4/1106------------3-1-[page]-1---.html"},
        {"英国动漫", "http://list.iqiyi.com/www/4/1107------------3-1-[page]-1---.html"},
        {"其它动漫", "http://list.iqiyi.com/www/4/40------------3-1-[page]-1---.html"}
        };

        /// <summary>
        /// Keys equal values. The value goes into the "_ctg_" segment of the search URL, and these
        /// three labels are the only item types that CollectSearchPage keeps.
        /// </summary>
        private Dictionary<string, string> searchType = new Dictionary<string, string>
        {

        {"电影", "电影"},
        {"电视剧", "电视剧"},
        {"动漫", "动漫"}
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

        /// <summary>
        /// Returns the live dictionary, not a copy, so a caller that changes it also changes what
        /// this instance reports. SearchType below behaves the same way.
        /// </summary>
        public Dictionary<string, string> Navigation
        {
            get { return navigation; }
        }

        public Dictionary<string, string> SearchType
        {
            get { return searchType; }
        }

        /// <summary>
        /// Fills the detail fields of an existing Movie in place and returns nothing. The layout is
        /// chosen from m.ContentUrl, not from the url parameter: "dianshiju" picks the TV branch,
        /// "dongman" picks the animation branch, and anything else is read as a movie page. If the
        /// first fetch returns null, m is left untouched.
        /// </summary>
        public void CollectContentPage(ref Movie m, string url)
        {
            // The checked url is used only for the fetch; the branch tests below read
            // m.ContentUrl, so the caller must set ContentUrl before calling.
            url = CollectTools.UrlCheck(url);
            HtmlDocument doc = new HtmlDocument();
            string html = CollectTools.GetHtml(url, charset);
            if (html != null)
            {
                doc.LoadHtml(html);
                if (m.ContentUrl.IndexOf("dianshiju") != -1)
                {
                    #region 电视剧
                    // m.Introduce briefly holds the raw tvDesc text, which still contains the
                    // album link. The regex below searches this text, so the assignment must come
                    // before it; the link and markup are removed after it.
                    m.Introduce = Cutter.CutString(html, "\"tvDesc\":\"", "\",\"", 0);

                    // Matches an album-page link whose path holds an eight-digit directory and a
                    // word-character file name under a "dianshiju" path, with or without the "i"
                    // in the host.
                    string regex = "href=\"(http:\\/\\/www.[i]?qiyi.com\\/dianshiju\\/\\d{8}\\/\\w+.html)\"";
                    string albumSourceUrl = Cutter.CutString(m.Introduce, regex);
                    m.Introduce = CollectTools.RemoveAllHtml(CollectTools.RemoveHref(m.Introduce));
                    // A second request. Cast, director, year and the PlayUrl ids come from the
                    // album page, not the episode page fetched first. If this fetch fails, only
                    // Introduce has been set.
                    string sourceContent = CollectTools.GetHtml(albumSourceUrl, charset);
                    if (sourceContent != null)
                    {
                        m.Actor = CollectTools.RemoveAllHtml(Cutter.CutString(sourceContent, "<span>主演：</span>", "</p>"));
                        m.Director = CollectTools.RemoveAllHtml(Cutter.CutString(sourceContent, "<span>导演：</span>", "</p>"));
                        m.Year = CollectTools.RemoveAllHtml(Cutter.CutString(sourceContent, "<span>上映：</span>", "</p>"));
                        // albumId, pid and ptype are cut from script text in the album page; each
                        // value ends at the next "\",".
                        string albumId = Cutter.CutString(sourceContent, "albumId : \"", "\",");
                        string pid = Cutter.CutString(sourceContent, "pid : \"", "\",");
                        string ptype = Cutter.CutString(sourceContent, "ptype : \"", "\",");
                        // The segments are joined in a fixed order. For example, albumId "A", pid
                        // "P" and ptype "T" give ".../avlist/A/P/T/1/".
                        m.PlayUrl = "http://cache.video.qiyi.com/avlist/" + albumId + "/" + pid + "/" + ptype + "/1/";
                    }
                    #endregion
                }
                else if (m.ContentUrl.IndexOf("dongman") == -1)
                {
                    // The absolute XPath acts only as a gate. If the page layout does not contain
                    // this node, no field is set. The values are then cut from the raw html
                    // string, not from the node.
                    var infoNode = doc.DocumentNode.SelectSingleNode("/html[1]/body[1]/div[8]/div[1]/div[2]/div[7]/div[1]");
                    if (infoNode != null)
                    {
                        // Each field is the text between a label span and the next "</p>", with
                        // tags stripped by RemoveAllHtml.
                        m.Year = CollectTools.RemoveAllHtml(Cutter.CutString(html, "span>上映：</span>", "</p>"));
                        m.Actor = CollectTools.RemoveAllHtml(Cutter.CutString(html, "span>主演：</span>", "</p>"));
                        m.Director = CollectTools.RemoveAllHtml(Cutter.CutString(html, "span>导演：</span>", "</p>"));
                        m.Introduce = CollectTools.RemoveAllHtml(Cutter.CutString(html, "<p id=\"j-descAll\" class=\"wenzi1\">", "</p>"));

                        // Same id extraction and PlayUrl layout as the TV branch, read from this
                        // page directly.
                        string albumId = Cutter.CutString(html, "albumId : \"", "\",");
                        string pid = Cutter.CutString(html, "pid : \"", "\",");
                        string ptype = Cutter.CutString(html, "ptype : \"", "\",");
                        m.PlayUrl = "http://cache.video.qiyi.com/avlist/" + albumId + "/" + pid + "/" + ptype + "/1/";
                    }
                }
                else
                {
                    // The animation layout mirrors the TV branch. Introduce is filled before the
                    // album link is searched in it, and only then is it stripped of links and
                    // tags.
                    m.Introduce = Cutter.CutString(html, "\"tvDesc\":\"", "\",\"", 0);

                    // Same link pattern as the TV branch, but under a "dongman" path.
                    string regex = "href=\"(http:\\/\\/www.[i]?qiyi.com\\/dongman\\/\\d{8}\\/\\w+.html)\"";
                    string albumSourceUrl = Cutter.CutString(m.Introduce, regex);
                    m.Introduce = CollectTools.RemoveAllHtml(CollectTools.RemoveHref(m.Introduce));
                    string sourceContent = CollectTools.GetHtml(albumSourceUrl, charset);
                    if (sourceContent != null)
                    {
                        // Animation pages label their fields differently. The protagonist fills
                        // Actor, the type fills Type (trimmed), and the production year fills
                        // Year. Director is not set on this path.
                        m.Actor = CollectTools.RemoveAllHtml(Cutter.CutString(sourceContent, "<span>主角：</span>", "</p>"));
                        m.Type = CollectTools.RemoveAllHtml(Cutter.CutString(sourceContent, "<span>类型：</span>", "</p>")).Trim();
                        m.Year = CollectTools.RemoveAllHtml(Cutter.CutString(sourceContent, "<span>出品：</span>", "</p>"));
                        string albumId = Cutter.CutString(sourceContent, "albumId : \"", "\",");
                        string pid = Cutter.CutString(sourceContent, "pid : \"", "\",");
                        string ptype = Cutter.CutString(sourceContent, "ptype : \"", "\",");
                        m.PlayUrl = "http://cache.video.qiyi.com/avlist/" + albumId + "/" + pid + "/" + ptype + "/1/";
                    }
                }
            }
        }

        /// <summary>
        /// page and searchType are objects and are joined by string concatenation, which uses
        /// ToString and turns null into an empty segment. For example, keyword "abc", category "电影"
        /// and page 2 give searchUrl + "q_" + the encoded "abc" + "_ctg_电影_page_2".
        /// </summary>
        public List<Movie> CollectSearchPage(string searchWord, object page, object searchType)
        {
            HtmlDocument doc = new HtmlDocument();

            string html = CollectTools.GetHtml(searchUrl + "q_" + CollectTools.UrlEncode(searchWord, charset) + "_ctg_" + searchType + "_page_" + page, charset);
            // The cut runs before the null check, so a failed fetch is replaced with an empty
            // string here. listHtml is parsed only when html is non-null.
            string listHtml = Cutter.CutString(html ?? string.Empty, "<div class=\"List\">", "</div>");

            List<Movie> ml = new List<Movie>();
            if (html != null)
            {
                // Only the fragment inside the "List" div is loaded, so "/ul" matches the ul
                // elements at the top level of that fragment.
                doc.LoadHtml(listHtml);
                HtmlNodeCollection nodes = doc.DocumentNode.SelectNodes("/ul");
                if (nodes != null)
                {
                    foreach (HtmlNode node in nodes)
                    {
                        HtmlNodeCollection lis = node.SelectNodes("./li");
                        if (lis != null)
                        {
                            foreach (HtmlNode li in lis)
                            {
                                Movie m = new Movie();
                                // The item type is read from the second span of the first link.
                                // The filter keeps only the same three labels that SearchType
                                // offers, so other result kinds are dropped before any other field
                                // is read.
                                m.Type = li.SelectSingleNode("./a[1]/span[2]").InnerText;
                                if (m.Type != "电影" && m.Type != "电视剧" && m.Type != "动漫")
                                    continue;
                                m.Image = li.SelectSingleNode("./a[1]/img[1]").Attributes["src"].Value;
                                // ContentUrl is the value that CollectContentPage later tests to
                                // choose its layout.
                                m.ContentUrl = li.SelectSingleNode("./a[1]").Attributes["href"].Value;
                                m.Name = CollectTools.RemoveAllHtml(li.SelectSingleNode("./a[2]").InnerText);
                                ml.Add(m);
                            }
                        }
                    }
                }
            }
            // Never null. The list is empty when the fetch fails or when nothing passes the type
            // filter.
            return ml;
        }

        /// <summary>
        /// Reads one list page in one of two formats, chosen by URL prefix. Ordinary list pages are
        /// parsed as HTML. URLs under the search.video category host return text holding a JSON
        /// array, which is cut apart with string operations.
        /// </summary>
        public List<Movie> CollectListPage(string url)
        {
            url = CollectTools.UrlCheck(url);
            HtmlDocument doc = new HtmlDocument();
            string html = CollectTools.GetHtml(url, charset);

            List<Movie> ml = new List<Movie>();
            if (html != null)
            {
                // This is the HTML path, used for every URL that is not under the category feed
                // prefix.
                if (url.IndexOf("http://search.video.iqiyi.com/category/") == -1)
                {
                    doc.LoadHtml(html);
                    // The list items are found by one absolute XPath. If the page structure
                    // shifts, SelectNodes returns null and the list stays empty.
                    HtmlNodeCollection nodes = doc.DocumentNode.SelectNodes("/html[1]/body[1]/div[3]/div[4]/div[2]/div[2]/div[2]/div[2]/ul[1]/li");
                    if (nodes != null)
                    {
                        foreach (HtmlNode li in nodes)
                        {
                            Movie m = new Movie();
                            // Image, name, remarks and link are read through XPath on the node.
                            // Type, state, actor and director are cut from the item's inner HTML
                            // by label markers.
                            string itemHtml = li.InnerHtml;
                            m.Image = li.SelectSingleNode("./a[1]/img[1]").Attributes["src"].Value;
                            m.Type = CollectTools.RemoveAllHtml(Cutter.CutString(itemHtml, "<span>类型：</span>", "</p>"));
                            m.Name = li.SelectSingleNode("./a[2]").InnerText;
                            // State comes from the overlay span on the poster image.
                            m.State = Cutter.CutString(itemHtml, "<span class=\"imgBg1C\">", "</span>");
                            m.Actor = CollectTools.RemoveAllHtml(Cutter.CutString(itemHtml, "<span>主演：</span>", "</p>"));
                            m.Remarks = CollectTools.RemoveAllHtml(li.SelectSingleNode("./p[2]").InnerText);
                            m.Director = CollectTools.RemoveAllHtml(Cutter.CutString(itemHtml, "<span>导演：</span>", "</p>"));
                            m.ContentUrl = li.SelectSingleNode("./a[2]").Attributes["href"].Value;

                            ml.Add(m);
                        }
                    }
                }

                else
                {
                    // The array body runs from the first "[{" to the next "}]". Splitting on "},{"
                    // yields one piece per object. Each field is then cut between its quoted key
                    // and the next quote, so "\"tvFocus\":\"abc\"" yields "abc".
                    string json = Cutter.CutString(html, "[{", "}]");
                    string[] jsons = CollectTools.Split(json, "},{");

                    foreach (string j in jsons)
                    {
                        Movie m = new Movie();
                        m.Name = Cutter.CutString(j, "\"VrsVideoTv.tvName\":\"", "\"");
                        // Keys are matched as exact text, case included.
                        m.Image = Cutter.CutString(j, "\"vrsVideoTv.TvBigPic\":\"", "\"");
                        m.Introduce = Cutter.CutString(j, "\"VrsVideoTv.tvDesc\":\"", "\"");
                        m.Remarks = Cutter.CutString(j, "\"tvFocus\":\"", "\"");
                        m.Type = Cutter.CutString(j, "\"threeCategory\":\"", "\"");
                        // ContentUrl comes from the feed's purl value. That value is what
                        // CollectContentPage later tests for "dianshiju" or "dongman".
                        m.ContentUrl = Cutter.CutString(j, "\"TvApplication.purl\":\"", "\"");
                        m.Actor = Cutter.CutString(j, "\"VrsCredits.CreditsName\":\"", "\"");
                        m.Director = Cutter.CutString(j, "\"albumDirector\":\"", "\"");

                        ml.Add(m);
                    }
                }
            }
            else
            {
                // When the category feed fetch fails, the same page of that feed is fetched once
                // more; if that fails too, the list is empty.
                if (url.IndexOf("http://search.video.iqiyi.com/category/") > -1)
                {
                    // The retry re-fetches the same URL without calling UrlCheck again. The null
                    // result is replaced with an empty string so the cut and split below still
                    // run.
                    html = CollectTools.GetHtml(url, charset);
                    string json = Cutter.CutString(html ?? string.Empty, "[{", "}]");
                    // The records are parsed exactly as in the first JSON branch above.
                    string[] jsons = CollectTools.Split(json, "},{");

                    foreach (string j in jsons)
                    {
                        Movie m = new Movie();
                        m.Name = Cutter.CutString(j, "\"VrsVideoTv.tvName\":\"", "\"");
                        m.Image = Cutter.CutString(j, "\"vrsVideoTv.TvBigPic\":\"", "\"");
                        m.Introduce = Cutter.CutString(j, "\"VrsVideoTv.tvDesc\":\"", "\"");
                        m.Remarks = Cutter.CutString(j, "\"tvFocus\":\"", "\"");
                        m.Type = Cutter.CutString(j, "\"threeCategory\":\"", "\"");
                        m.ContentUrl = Cutter.CutString(j, "\"TvApplication.purl\":\"", "\"");
                        m.Actor = Cutter.CutString(j, "\"VrsCredits.CreditsName\":\"", "\"");
                        m.Director = Cutter.CutString(j, "\"albumDirector\":\"", "\"");

                        ml.Add(m);
                    }
                }
            }
            // Never null. The list is empty when the page matches neither format or every fetch
            // fails.
            return ml;
        }

        /// <summary>
        /// Unlike the other collect methods, the url is fetched as given, without UrlCheck. The
        /// result replaces m.PlayList only when the fetch succeeds; otherwise m keeps its previous
        /// PlayList.
        /// </summary>
        public void CollectPlayPage(ref Movie m, string url)
        {
            string html = CollectTools.GetHtml(url, charset);
            if (html != null)
            {
                // Takes the text between the first "[" and the next "]" and splits it into records
                // on "},{". Each record's vn and vid are cut between their quoted keys and the
                // next quote.
                string[] jsons = CollectTools.Split(Cutter.CutString(html, "[", "]"), "},{");
                StringBuilder sb = new StringBuilder();
                // The output starts with a fixed "===" header ending in "$$$". Each record then
                // adds "vn$vid$qiyi---", so two records (1, a) and (2, b) give the header followed
                // by "1$a$qiyi---2$b$qiyi---", with the separator also after the last one.
                sb.Append("===奇艺$$$");
                foreach (string json in jsons)
                {
                    string vn = Cutter.CutString(json, "\"vn\":\"", "\"");
                    string vid = Cutter.CutString(json, "\"vid\":\"", "\"");
                    sb.Append(vn); sb.Append("$"); sb.Append(vid); sb.Append("$qiyi---");
                }
                m.PlayList = sb.ToString();
            }
        }

    }
}
