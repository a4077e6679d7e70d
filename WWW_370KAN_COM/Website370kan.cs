/*
 * Scrapes one movie website into Movie objects by fetching its pages and reading fixed HTML
 * positions. A search or category list page yields one Movie per list item, with its name, image,
 * actor, type and a site-relative content link made absolute. CollectContentPage then fills
 * details and a PlayUrl into an existing Movie. CollectPlayPage fetches the play page's script and
 * turns the embedded video list into text through PlayListProcess. All methods share the read-only
 * configuration fields at the end, above all websiteUrl, which is prefixed to every relative link,
 * and charset, which is used for every fetch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Web;
using Contract;
using HtmlAgilityPack;
namespace WWW_370KAN_COM {
    /// <summary>
    /// 你需要二个东西：
    /// 1，网站域名
    /// 2，网站搜索地址
    /// 
    /// 3，网站编码
    /// 
    /// 其它的，还需要分析网站的首页分类标签与搜索分类。
    /// 
    /// 需要在类名上加上标这个类可输出：MEF
    /// </summary>
    [Export(typeof(IMovieWebsite))]
    public class Website370kan : IMovieWebsite, ICollect<Movie> {
        /// <summary>
        ///  网站名
        /// </summary>
        public string WebsiteName { get { return websiteName; } }

        /// <summary>
        ///  网站主域名
        /// </summary>
        public string WebsiteUrl { get { return websiteUrl; } }

        /// <summary>
        /// 搜索提交的地址
        /// </summary>
        public string SearchUrl { get { return searchUrl; } }

        /// <summary>
        /// 字符编码
        /// </summary>
        public string Charset { get { return charset; } }

        /// <summary>
        /// 首页导航
        /// key 为分类名
        /// value 为地址
        /// </summary>
        public Dictionary<string, string> Navigation { get { return navigation; } }
       
        /// <summary>
        /// 搜索中的分类列表 提交的值
        /// key 为文字描述
        /// value 为值
        /// 没有的话请设置空或none
        /// </summary>
        public Dictionary<string, string> SearchType { get { return searchType; } }

        #region "功能方法"
        /// <summary>
        /// 采集搜索分页
        /// </summary>
        /// <param name="searchWord">搜索词</param>
        /// <param name="page">分页</param>
        /// <returns></returns>
        public List<Movie> CollectSearchPage(string searchWord, object page, object searchType) { 
            // The search word is encoded with the site charset, while page and searchType are
            // appended through their ToString values unencoded; for example, page 2 with
            // searchType "-1" ends the URL with "&page=2&searchtype=-1". The results are parsed
            // with the same list-page layout.
            return this.CollectListPage(  this.searchUrl + "?searchword=" +  CollectTools.UrlEncode(searchWord,this.charset  ) + "&page=" + page +"&searchtype=" + searchType  );
        } //CollectSearchPage

       

        /// <summary>
        /// 采集内容页
        /// 
        /// 注意：
        /// 类型: 是多种选一
        /// 介绍: 是要把相关 html 标签给处理掉，如： <br> 换行	
        /// </summary>
        /// <param name="m">电影实体类</param>
        /// <param name="url">内容页地址</param>
        public void CollectContentPage(ref Movie m, string url) {
            url = CollectTools.UrlCheck(url);
            HtmlDocument doc = new HtmlDocument();
            string htmlStr = CollectTools.GetHtml(url, this.charset );
            // When the fetch returns null, or the layout node below is not found, m is left
            // exactly as the caller passed it.
            if (htmlStr != null)
            {
                doc.LoadHtml(htmlStr);
                // This absolute XPath is tied to the page layout: every field below is read
                // relative to this dl element.
                HtmlNode rootNode = doc.DocumentNode.SelectSingleNode("/html[1]/body[1]/div[3]/div[1]/div[1]/div[1]/dl[1]");
                if (rootNode != null)
                {
                    
                     // Each label sits at a fixed position: dd[4] holds year and area, dd[5] holds
                     // update time and language, and dd[6] holds remarks. Every label's text goes
                     // through GetColonRight.
                     m.Year = CollectTools.GetColonRight(rootNode.SelectSingleNode("./dd[4]/span[1]").InnerText);  //年代
                     m.Area = CollectTools.GetColonRight(rootNode.SelectSingleNode("./dd[4]/span[2]").InnerText);  // 地区 
                     m.UpdateTime = CollectTools.GetColonRight(rootNode.SelectSingleNode("./dd[5]/span[1]").InnerText);  // 更新时间                      
                     m.Language = CollectTools.GetColonRight(rootNode.SelectSingleNode("./dd[5]/span[2]").InnerText);  // 语言   
                     m.Remarks = CollectTools.GetColonRight(rootNode.SelectSingleNode("./dd[6]").InnerText);  //备注                  
                     // The introduction is the raw InnerText of the element with id Url11.
                     m.Introduce =   doc.GetElementbyId("Url11").InnerText;  // 介绍
                     // The play link is the href reached by walking the Url1 element's second
                     // child, then its first child twice. That href is treated as site-relative
                     // and prefixed with websiteUrl.
                     m.PlayUrl = this.websiteUrl + doc.GetElementbyId("Url1").ChildNodes[1].ChildNodes[0].ChildNodes[0].Attributes["href"].Value;
                }
            }
        } //CollectContentPage

        
        /// <summary>
        /// 采集列表页
        /// </summary>
        /// <param name="url"></param>
        public List<Movie> CollectListPage(string url) {
            url = CollectTools.UrlCheck(url);
            HtmlDocument doc = new HtmlDocument();
            string htmlStr = CollectTools.GetHtml(url, this.charset);
            // The list is created before the fetch, so a null page or a missing list yields an
            // empty list rather than null.
            List<Movie> movieList = new List<Movie>();
            if (htmlStr != null) {
                doc.LoadHtml(htmlStr);
                // Each li under the list ul becomes one Movie.
                HtmlNodeCollection rootNodeList = doc.DocumentNode.SelectNodes("/html[1]/body[1]/div[3]/div[1]/div[1]/div[1]/ul[1]/li");
                if (rootNodeList != null) {
                    foreach (HtmlNode rootNode in rootNodeList) {
                        Movie m = new Movie();
                        m.Image = rootNode.SelectSingleNode("./div[1]/a[1]/img[1]").Attributes["src"].Value;  //图片
                        m.Name = rootNode.SelectSingleNode("./div[2]/h3[1]/a[1]").InnerText;   //名字                    
                        // The same anchor supplies both Name and ContentUrl; its href is
                        // site-relative, so websiteUrl is prefixed.
                        m.ContentUrl = this.websiteUrl + rootNode.SelectSingleNode("./div[2]/h3[1]/a[1]").Attributes["href"].Value;   //链接           
                        m.Actor = CollectTools.GetColonRight(rootNode.SelectSingleNode("./div[2]/p[1]").InnerText);   //演员
                        m.Type = CollectTools.GetColonRight(rootNode.SelectSingleNode("./div[2]/p[2]").InnerText);    //类型                      
                        // Paragraphs p[1], p[2] and p[4] are read; p[3] is not used.
                        m.UpdateTime = CollectTools.GetColonRight(rootNode.SelectSingleNode("./div[2]/p[4]").InnerText);   //上映时间
                        movieList.Add(m);
                    } //foreach
                }
            }
            return movieList;
        }//CollectListPage

        /// <summary>
        /// 采集播放页
        /// 注意：播放列表
        /// </summary>
        /// <param name="m"></param>
        public void CollectPlayPage(ref Movie m, string url) {
            // Only a URL exactly equal to websiteUrl is skipped, and m.PlayList then keeps its
            // earlier value.
            if (url != this.websiteUrl) {
                url = CollectTools.UrlCheck(url);
                HtmlDocument doc = new HtmlDocument();
                string htmlStr = CollectTools.GetHtml(url, this.charset);                
                if (htmlStr != null) {
                    doc.LoadHtml(htmlStr);
                    HtmlNode rootNode = doc.DocumentNode.SelectSingleNode("/html[1]/body[1]/div[3]/div[3]/div[2]/div[1]/script[1]");
                    if (rootNode != null) {
                       // The play list is not in the page itself but in the external script this
                       // element points to, whose src is site-relative.
                       string jsUrl =  this.websiteUrl + rootNode.Attributes["src"].Value  ; 
                       string jsStr =  CollectTools.GetHtml(jsUrl, this.charset);             
                       // Only the text between "VideoListJson=[" and "],urlinfo=" is kept, so the
                       // outer array brackets are dropped before PlayListProcess splits the
                       // groups.
                       string playList = Cutter.CutString( jsStr, "VideoListJson=[", "],urlinfo=",0);
                       m.PlayList = PlayListProcess(CollectTools.ToGB2312 (playList));                       
                    }
                   
                } 
            }
               
        } //CollectPlayPage()


        #endregion

        #region "辅助方法"
        /// <summary>
        /// Turns the play-list array body into "===source$$$ep1---ep2---" text for each source
        /// group. Groups are split on "]]". The part before ",[" becomes the source name, with
        /// quotes and brackets removed. Entries are split on "','", with quotes removed, and each
        /// is followed by "---". For example, the group "['src',['ep1','ep2'" gives
        /// "===src$$$ep1---ep2---". Each group must contain ",[", since parts[1] is read
        /// directly.
        /// </summary>
        private  string PlayListProcess(string playList){
           // Every group in the result is prefixed with "===", and no other separator is added
           // between groups.
           string[]  groups  =  CollectTools.Split( playList,"]]");
           StringBuilder sb = new StringBuilder();
           foreach (string group in groups) {               
               string[] parts =   CollectTools.Split(group, ",[");
               sb.Append(string.Format("==={0}$$$", parts[0].Replace("'", "").Replace("[", "")));
               string[] entries = CollectTools.Split(parts[1], "','");
               foreach (string entry in entries) { 
                   sb.Append( string.Format("{0}---", entry.Replace("'","")));                   
               }
           }
           return sb.ToString();
        }


        #endregion

        #region "采集配置"
        /// <summary>
        /// These values back the public properties and are read by every collecting method; charset
        /// controls both page decoding and the encoding of search words.
        /// </summary>
        private string websiteName = "370看看";
        private string websiteUrl = "http://www.370kan.com";
        private string searchUrl = "http://www.370kan.com/search.asp";
        private string charset = "gb2312";
        /// <summary>
        /// Each key is a category name mapped to its list URL, which still contains the literal
        /// "[page]" token.
        /// </summary>
        private Dictionary<string, string> navigation = new Dictionary<string, string>() {
			{"动作片" , "http://www.370kan.com/kanlist/kanindex28'_'[page].html"},
			{"喜剧片" , "http://www.370kan.com/kanlist/kanindex29'_'[page].html"},
			{"爱情片" , "http://www.370kan.com/kanlist/kanindex30'_'[page].html"},
			{"科幻片" , "http://www.370kan.com/kanlist/kanindex31'_'[page].html"},
			{"恐怖片" , "http://www.370kan.com/kanlist/kanindex32'_'[page].html"},
			{"剧情片" , "http://www.370kan.com/kanlist/kanindex34'_'[page].html"},
			{"战争片" , "http://www.370kan.com/kanlist/kanindex33'_'[page].html"},
			{"国产剧" , "http://www.370kan.com/kanlist/kanindex43'_'[page].html"},
			{"港台剧" , "http://www.370kan.com/kanlist/kanindex44'_'[page].html"},
			{"欧美剧" , "http://www.370kan.com/kanlist/kanindex47'_'[page].html"},
			{"日韩剧" , "http://www.370kan.com/kanlist/kanindex46'_'[page].html"},
			{"海外剧" , "http://www.370kan.com/kanlist/kanindex48'_'[page].html"},
			{"动画片" , "http://www.370kan.com/kanlist/kanindex42'_'[page].html"},
			{"综艺片" , "http://www.370kan.com/kanlist/kanindex35'_'[page].html"}
		};
        /// <summary>
        /// The single "-1" value is the kind of value passed as searchType to CollectSearchPage.
        /// </summary>
        private Dictionary<string, string> searchType = new Dictionary<string, string>() {
            { "全部", "-1" }
        };
        #endregion

    }
}
