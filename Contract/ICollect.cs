/*
 * Declares collection of list, content, play and search pages into items of type T.
 */
using System.Collections.Generic;
namespace Contract
{
    /// <summary>
    /// 影视网站采集
    /// </summary>
    public interface ICollect<T>
    {

        List<T> CollectListPage(string listUrl);
        /// <summary>
        /// ref lets an implementation replace the caller's item.
        /// </summary>
        void CollectContentPage(ref T obj,string contentUrl);
        void CollectPlayPage(ref T obj, string playUrl);
        List<T> CollectSearchPage(string searchWord, object page,object searchType);
    }
}
