using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Contract
{
    /// <summary>
    /// 影视实体类
    /// </summary>
    public class Movie
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// 清晰度
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public string UpdateTime { get; set; }

        /// <summary>
        /// 演员
        /// </summary>
        public string Actor { get; set; }

        /// <summary>
        /// 导演
        /// </summary>
        public string Director { get; set; }

        /// <summary>
        /// 标签
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// 年份
        /// </summary>
        public string Year { get; set; }

        /// <summary>
        /// 语言
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// 国家/地区
        /// </summary>
        public string Area { get; set; }

        /// <summary>
        /// 简介
        /// </summary>
        public string Introduce { get; set; }

        /// <summary>
        /// 封面
        /// </summary>
        public string Image { get; set; }

        /// <summary>
        /// 内容地址
        /// </summary>
        public string ContentUrl { get; set; }

        /// <summary>
        /// 播放地址
        /// </summary>
        public string PlayUrl { get; set; }

        /// <summary>
        /// 在线播放
        /// </summary>
        public string PlayList { get; set; }

        /// <summary>
        /// 下载地址
        /// </summary>
        public string DownloadList { get; set; }
    }
}

/// <summary>
/// 数据处理
/// </summary>
public static class CollectTools
{

    /// <summary>
    /// 判断是否存在 http,如果不存在则添加
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public static string UrlCheck(string url)
    {
        // A null url is returned as null; any other value is trimmed before the check.
        if (url != null)
        {
            url = url.Trim();
            if (url.IndexOf("http://", 0) == -1 && url.IndexOf("https://", 0) == -1)
            {
                url = "http://" + url;
            }
        }
        return url;
    }


    ///<summary>
    /// 根据url网址取得HTML
    /// </summary>
    /// <param name="url">网址</param>
    ///  <param name="encode">编码</param>
    ///<returns>HTML</returns>
    public static string GetHtml(string url, string encode)
    {
        // Every failure returns null, including a bad encoding name or a network error, so callers
        // must check for null rather than expect an exception.
        try
        {
            using (System.Net.WebClient wc = new System.Net.WebClient())
            {
                Byte[] pageData = wc.DownloadData(url);

                // The bytes are decoded with the charset the caller names, not the one the server
                // reports, so a wrong name garbles the text without any error.
                string pageHtml = Encoding.GetEncoding(encode).GetString(pageData);
                return pageHtml;
            }
        }
        catch (Exception)
        {
            return null;
        }
    }
    ///<summary>
    /// Post方式提交表单并获取返回数据
    /// </summary>
    /// <param name="url">地址</param>
    /// <param name="postVars">参数</param>
    /// <param name="encode">编码</param>
    /// <returns>返回数据</returns>
    public static string GetHtmlPost(string url, NameValueCollection postVars, string encode)
    {
        // As with GetHtml, any failure returns null instead of throwing.
        try
        {
            using (System.Net.WebClient wc = new System.Net.WebClient())
            {
                // The form values are sent URL-encoded as the body of the POST.
                wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                Byte[] pageData = wc.UploadValues(url, "POST", postVars);
                string pageHtml = Encoding.GetEncoding(encode).GetString(pageData);
                return pageHtml;
            }
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// 移除A标签
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string RemoveHref(string str)
    {
        // The link text is removed along with the tag. Matching is case-sensitive and '.' stops at
        // a line break, so "<A ...>" or links spanning lines are kept.
        Regex r = new Regex("<a\\s*[^>]*>(.*?)</a>");
        str = r.Replace(str, "");
        return str;
    }

    /// <summary>
    /// 移除HTML,用于文章标题
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string RemoveAllHtml(string str)
    {
        if (str != null)
        {
            // Tags are removed before entities. Entities are deleted, not decoded: "a&nbsp;b"
            // becomes "ab".
            Regex r1 = new Regex("<[\\/]?\\s*[^>]*>");
            Regex r2 = new Regex("[&][^;]*[;]");
            str = r1.Replace(str, "");
            str = r2.Replace(str, "");
            // Line breaks and tabs are deleted, not turned into spaces, so words on separate lines
            // run together.
            str = str.Replace("\n", "").Replace("\r", "").Replace("\t", "");
        }
        return str;
    }
    /// <summary>
    /// 将\uxxxx格式的转换成正常显示格式。
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string ToGB2312(string str)
    {
        MatchEvaluator evaluator = new MatchEvaluator(UnicodeEscapeToChar);
        // "\w" also matches non-hex letters and "_", and such a match makes int.Parse throw. Each
        // match is swapped for one UTF-16 char.
        return Regex.Replace(str, @"\\u([\w]{2})([\w]{2})", evaluator);
    }
    private static string UnicodeEscapeToChar(Match m)
    {
        byte[] bts = new byte[2];

        bts[0] = (byte)int.Parse(m.Groups[2].Value, NumberStyles.HexNumber);
        bts[1] = (byte)int.Parse(m.Groups[1].Value, NumberStyles.HexNumber);

        return Encoding.Unicode.GetString(bts);
    }

    /// <summary>
    /// UrlDecode 解码
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string UrlDecode(string str)
    {
        // Always decodes as UTF-8, whatever charset the page used.
        return HttpUtility.UrlDecode(str, Encoding.GetEncoding("utf-8"));
    }

    /// <summary>
    /// 编码特定urlencode编码 常用于页面编码跳转
    /// </summary>
    /// <param name="str"></param>
    /// <param name="encode"></param>
    /// <returns></returns>
    public static string UrlEncode(string str, string encode)
    {
        return HttpUtility.UrlEncode(str, Encoding.GetEncoding(encode));
    }

    /// <summary>  
    ///  IEnumerable转换为DataTable  
    /// </summary>  
    /// <typeparam name="T"></typeparam> 
    ///  <param name="list">实体</param>  
    /// <returns></returns>  
    public static DataTable ToDataTable<T>(this IEnumerable<T> list)
    {
        Type elementType = typeof(T);
        var pList = new List<PropertyInfo>();
        var dt = new DataTable();
        // Columns follow the order of the public properties from GetProperties, and each takes its
        // property's type.
        Array.ForEach(elementType.GetProperties(), p => { pList.Add(p); dt.Columns.Add(p.Name, p.PropertyType); });
        foreach (var item in list)
        {
            var row = dt.NewRow();
            // Every public property is read for every item, so a getter that throws stops the
            // whole conversion.
            pList.ForEach(p => row[p.Name] = p.GetValue(item, null));
            dt.Rows.Add(row);
        }
        return dt;
    }

    /// <summary>
    /// 根据：冒号分割返回右侧
    /// </summary>
    public static string GetColonRight(string str)
    {
        // Splits on the full-width colon "：", not ":". Only the part between the first and second
        // colon is returned, and input without one throws IndexOutOfRangeException.
        return str.Split(new string[] { "：" }, StringSplitOptions.None)[1];
    }

    /// <summary>
    /// 按字符串分割数据,数据末尾为空
    /// </summary>
    /// <param name="str"></param>
    /// <param name="marker"></param>
    /// <returns></returns>
    public static string[] Split(string str, string marker)
    {
        // Empty parts are dropped, so a trailing marker adds no empty last item.
        return str.Split(new string[] { marker }, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// 得到列表页URL
    /// </summary>
    /// <param name="listUrl"></param>
    /// <param name="page"></param>
    /// <returns></returns>
    public static string ToListUrl(string listUrl, int page)
    {
        // On page 1 the quoted part and "[page]" are both removed. Example: "list'_'[page].html"
        // gives "list.html" for page 1 and "list_3.html" for page 3.
        if (page == 1)
        {
            var r = new Regex(@"['][^']*[']");
            return r.Replace(listUrl, "").Replace("[page]", "");
        }
        else return listUrl.Replace("'", "").Replace("[page]", page.ToString());
    }

}
