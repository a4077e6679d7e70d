/*
 * Scrapes one movie site for a plugin host. List, search, content and play pages are fetched as
 * text through CollectTools.GetHtml in the site's charset, parsed with HtmlAgilityPack, and read
 * at fixed XPath positions into Movie objects. The list and search methods build a new Movie for
 * each result block. The content and play methods write extra fields onto a Movie passed by ref,
 * and the play method compares the url with that movie's ContentUrl. Play and download lists are
 * each flattened into one delimited string by the two private process methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using Contract;
using HtmlAgilityPack;

namespace WWW_2TU_CC
{
    /// <summary>
    /// Exported through MEF as IMovieWebsite so a composition container can find it without a
    /// direct reference; the ICollect&lt;Movie&gt; methods below do the scraping.
    /// </summary>
    [Export(typeof(IMovieWebsite))]
    public class Website2tu : IMovieWebsite, ICollect<Movie>
    {
        //网站的基本信息
        private string websiteUrl = "http://www.2tu.cc";
        private string websiteName = "迅播影院";
        private string searchUrl = "http://www.2tu.cc/search.asp";
        /// <summary>
        /// Passed to every GetHtml call and to the search word encoding, so page text and the query
        /// string both use this encoding.
        /// </summary>
        private string charset = "gb2312";
        /// <summary>
        /// Maps a category name to its list page url; each url holds a literal [page] placeholder,
        /// which nothing in this class fills in.
        /// </summary>
        private Dictionary<string, string> navigation = new Dictionary<string, string>()
        {
            { "动作片","http://www.2tu.cc/GvodHtml/1'_'[page].html" },
            { "喜剧片","http://www.2tu.cc/GvodHtml/2'_'[page].html" },
            { "爱情片","http://www.2tu.cc/GvodHtml/3'_'[page].html" },
            { "科幻片","http://www.2tu.cc/GvodHtml/4'_'[page].html" },
            { "恐怖片","http://www.2tu.cc/GvodHtml/5'_'[page].html" },
            { "剧情片","http://www.2tu.cc/GvodHtml/6'_'[page].html" },
            { "战争片","http://www.2tu.cc/GvodHtml/13'_'[page].html" },
            { "其它片","http://www.2tu.cc/GvodHtml/14'_'[page].html" },
            { "国产剧","http://www.2tu.cc/GvodHtml/9'_'[page].html" },
            { "港台剧","http://www.2tu.cc/GvodHtml/10'_'[page].html" },
            { "欧美剧","http://www.2tu.cc/GvodHtml/11'_'[page].html" },
            { "日韩剧","http://www.2tu.cc/GvodHtml/12'_'[page].html" },
            { "新马泰","http://www.2tu.cc/GvodHtml/17'_'[page].html" },
            { "电影","http://www.2tu.cc/GvodHtml/15'_'[page].html" },
            { "电视","http://www.2tu.cc/GvodHtml/16'_'[page].html" },
            { "动画片","http://www.2tu.cc/GvodHtml/7'_'[page].html" },
            { "综艺片","http://www.2tu.cc/GvodHtml/8'_'[page].html" },
            { "3D电影","http://www.2tu.cc/GvodHtml/21'_'[page].html" },
            { "影视预告","http://www.2tu.cc/GvodHtml/18'_'[page].html" },            
        };
        /// <summary>
        /// Holds a single search type; its value -1 is sent unchanged as the searchtype query
        /// parameter when a caller passes it to CollectSearchPage.
        /// </summary>
        private Dictionary<string, string> searchType = new Dictionary<string, string>()
        {
            { "全部","-1" }
        };

        public string WebsiteName
        {
            get { return websiteName; }
        }
        public string WebsiteUrl
        {
            get { return websiteUrl; }
        }
        public string SearchUrl
        {
            get { return searchUrl; }
        }
        public string Charset
        {
            get { return charset; }
        }
        /// <summary>
        /// Returns the field itself, so a caller that edits the dictionary changes it for this
        /// instance.
        /// </summary>
        public Dictionary<string, string> Navigation
        {
            get { return navigation; }
        }
        public Dictionary<string, string> SearchType
        {
            get { return searchType; }
        }

        //收集内容页的信息
        public void CollectContentPage(ref Movie m, string url)
        {
            //Url检查
            url = CollectTools.UrlCheck(url);

            //发送http请求，获取并检查内容页的html是否符合预期
            HtmlDocument contentPageDoc = new HtmlDocument();
            string html = CollectTools.GetHtml(url, charset);
            // A failed fetch leaves every field of m as it was.
            if (html == null) 
            {
                return;
            }

            contentPageDoc.LoadHtml(html);

            //选取需要的父元素，根据特征值确定
            HtmlNode root = contentPageDoc.DocumentNode.SelectSingleNode("/html[1]/body[1]/div[4]/div[2]/div[2]");
            // A page without it leaves the movie unchanged too.
            if (root == null)
            {
                return;
            }

            // Both values are the first span of the second and fourth li in the first dl list.
            m.UpdateTime = root.SelectSingleNode("//dl[1]/dd[1]/ul[1]/li[2]/span[1]").InnerText;
            m.Year = root.SelectSingleNode("//dl[1]/dd[1]/ul[1]/li[4]/span[1]").InnerText;
            // Introduce is cut from the raw html string, not the parsed tree, using the opening dd
            // tag with classes cb f14 and the closing dd as markers.
            m.Introduce = Cutter.CutString(html, @"<dd class=""cb f14"">", "</dd>");
            
            //下载列表
            m.DownloadList = DownloadListProcess(Cutter.CutString(html, @"var GvodUrls = """, @""";"));
        }

        //收集搜索页的信息
        public List<Movie> CollectSearchPage(string searchWord, object page, object searchType)
        {
            //发送http请求，获取并检查搜索页的html是否符合预期
            HtmlDocument searchPageDoc = new HtmlDocument();
            string html = CollectTools.GetHtml(searchUrl + "?searchword=" + CollectTools.UrlEncode(searchWord, charset) + "&page=" + page + "&searchtype=" + searchType, charset);
            List<Movie> listResult = new List<Movie>();
            // A failed fetch, or a page with no result blocks, returns an empty list, never null.
            if (html != null)
            {
                searchPageDoc.LoadHtml(html);

                //选择搜索到的节点
                HtmlNodeCollection resultList = searchPageDoc.DocumentNode.SelectNodes("/html[1]/body[1]/div[4]/div[2]/div[2]/div[1]/dl");

                //对搜索到的节点，分类别进行处理

                if (resultList != null)
                {
                    // Each dl is one result, and fields come from fixed child positions: li[1]
                    // actor, li[2] state, li[3] type, li[4] area, li[5] update time. If the order
                    // of the li elements changes, the text lands in the wrong fields.
                    foreach (HtmlNode result in resultList)
                    {
                        Movie movieTmp = new Movie();
                        movieTmp.Image = result.SelectSingleNode("./dt[1]/a[1]/img[1]").Attributes["src"].Value;
                        // Hrefs are joined to websiteUrl by plain concatenation, so they must
                        // start with a slash to form a valid url.
                        movieTmp.ContentUrl = websiteUrl + result.SelectSingleNode("./dd[1]/h3[1]/a[1]").Attributes["href"].Value;
                        movieTmp.Type = CollectTools.GetColonRight(result.SelectSingleNode("./dd[1]/ul[1]/li[3]").InnerText);
                        movieTmp.Remarks = result.SelectSingleNode("./dt[1]/a[1]/span[1]").InnerText;
                        movieTmp.Name = result.SelectSingleNode("./dd[1]/h3[1]/a[1]").InnerText;
                        movieTmp.Actor = CollectTools.GetColonRight(result.SelectSingleNode("./dd[1]/ul[1]/li[1]").InnerText);
                        movieTmp.State = CollectTools.GetColonRight(result.SelectSingleNode("./dd[1]/ul[1]/li[2]").InnerText);
                        movieTmp.Area = CollectTools.GetColonRight(result.SelectSingleNode("./dd[1]/ul[1]/li[4]").InnerText);
                        movieTmp.UpdateTime = CollectTools.GetColonRight(result.SelectSingleNode("./dd[1]/ul[1]/li[5]").InnerText);
                        // The play link is the first paragraph link in the search markup.
                        // CollectListPage reads the second paragraph instead, which is the only
                        // difference between the two loops.
                        movieTmp.PlayUrl = websiteUrl + result.SelectSingleNode("./dd[1]/p[1]/a[1]").Attributes["href"].Value;

                        //将得到的新增结果添加到List中
                        listResult.Add(movieTmp);
                    }
                }
            }

            return listResult;
        }

        //收集列表页的信息
        public List<Movie> CollectListPage(string url)
        {
            //Url检查
            url = CollectTools.UrlCheck(url);

            //发送http请求，获取并检查列表页的html是否符合预期
            HtmlDocument listPageDoc = new HtmlDocument();
            string html = CollectTools.GetHtml(url, charset);
            List<Movie> listResult = new List<Movie>();
            // The same empty-list rule applies as on the search page.
            if (html == null)
            {
                return listResult;
            }

            listPageDoc.LoadHtml(html);

            //选择列表中的节点
            HtmlNodeCollection resultList = listPageDoc.DocumentNode.SelectNodes("/html[1]/body[1]/div[4]/div[2]/div[2]/div[1]/dl");

            //对列表中的节点，分类别进行处理
            if (resultList != null)
            {
                foreach (HtmlNode result in resultList)
                {
                    Movie movieTmp = new Movie();
                    movieTmp.Image = result.SelectSingleNode("./dt[1]/a[1]/img[1]").Attributes["src"].Value;
                    movieTmp.ContentUrl = websiteUrl + result.SelectSingleNode("./dd[1]/h3[1]/a[1]").Attributes["href"].Value;
                    movieTmp.Type = CollectTools.GetColonRight(result.SelectSingleNode("./dd[1]/ul[1]/li[3]").InnerText);
                    movieTmp.Remarks = result.SelectSingleNode("./dt[1]/a[1]/span[1]").InnerText;
                    movieTmp.Name = result.SelectSingleNode("./dd[1]/h3[1]/a[1]").InnerText;
                    movieTmp.Actor = CollectTools.GetColonRight(result.SelectSingleNode("./dd[1]/ul[1]/li[1]").InnerText);
                    movieTmp.State = CollectTools.GetColonRight(result.SelectSingleNode("./dd[1]/ul[1]/li[2]").InnerText);
                    movieTmp.Area = CollectTools.GetColonRight(result.SelectSingleNode("./dd[1]/ul[1]/li[4]").InnerText);
                    movieTmp.UpdateTime = CollectTools.GetColonRight(result.SelectSingleNode("./dd[1]/ul[1]/li[5]").InnerText);
                    movieTmp.PlayUrl = websiteUrl + result.SelectSingleNode("./dd[1]/p[2]/a[1]").Attributes["href"].Value;

                    //将得到的新增结果添加到List中
                    listResult.Add(movieTmp);
                }
            }

            return listResult;
        }

        //收集播放页的信息
        public void CollectPlayPage(ref Movie m, string url)
        {
            // The raw url is compared before UrlCheck, so only exact matches with the site root or
            // the movie's own content page are skipped, leaving m untouched.
            if (!(url == websiteUrl) && !(url == m.ContentUrl))
            {
                //Url检查
                url = CollectTools.UrlCheck(url);

                //发送http请求，获取并检查播放页的html是否符合预期
                HtmlDocument playDoc = new HtmlDocument();
                string html = CollectTools.GetHtml(url, charset);
                if (html == null)
                {
                    return;
                }

                playDoc.LoadHtml(html);
                // The play list lives in an external script. Its src is taken from the first
                // script in the first child div of the fourth body div; if there is no such
                // script, m.PlayList stays unchanged.
                HtmlNode jsMoviePath = playDoc.DocumentNode.SelectSingleNode("/html[1]/body[1]/div[4]/div[1]/script[1]");
                if (jsMoviePath != null)
                {
                    string jsAddr = websiteUrl + jsMoviePath.Attributes["src"].Value;

                    // This fetch returns script text, not html, but goes through the same GetHtml
                    // helper and charset.
                    string playListBuffer = CollectTools.GetHtml(jsAddr, charset);
                    // The list is stored escaped inside unescape('...') and is URL-decoded before
                    // parsing; a failed request gives an empty list.
                    string encodedPlayList = Cutter.CutString(playListBuffer ?? string.Empty, "VideoInfoList=unescape('", "'");
                    m.PlayList = PlayListProcess(CollectTools.UrlDecode(encodedPlayList));
                }
            }
        }

        //收集到的播放列表的处理函数
        private string PlayListProcess(string playList)
        {
            // Groups are separated by $$$. Within a group, $$ separates the name from the entries,
            // which are separated by #, so buffer[1] holds the entries.
            string[] groups = CollectTools.Split(playList, @"$$$");
            StringBuilder resultRaw = new StringBuilder();
            foreach(string group in groups)
            {
                string[] buffer = CollectTools.Split(group, @"$$");
                string groupName = buffer[0];
                string[] movies = CollectTools.Split(buffer[1], @"#");
                
                // Example: group name A with entries x and y gives ===A$$$x---y---. Later groups
                // are appended straight after, so === marks the start of each group.
                resultRaw.Append(string.Format(@"==={0}$$$", groupName));
                foreach (string movie in movies)
                {
                    resultRaw.Append(string.Format(@"{0}---", movie));
                }
            }
            return resultRaw.ToString();
        }

        //收集到的下载列表的处理函数
        private string DownloadListProcess(string downloadList)
        {
            StringBuilder resultRaw = new StringBuilder();
            // Entries are separated by ###, and each one is followed by ---, the last included, so
            // entries a and b give a---b---.
            string[] movies = CollectTools.Split(downloadList, @"###");

            foreach (string movie in movies)
            {
                resultRaw.Append(string.Format(@"{0}---", movie));
            }
            return resultRaw.ToString();
        }
    }
}
