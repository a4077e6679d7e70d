/*
 * Extends ICollect<Movie> with a site's name, URL, charset, navigation map, search URL and
 * search-type map.
 */
using System.Collections.Generic;

namespace Contract
{
    public interface IMovieWebsite:ICollect<Movie>
    {
        string WebsiteName { get; } 
        string WebsiteUrl { get; }
        string Charset { get; }
        Dictionary<string, string> Navigation { get; }
        string SearchUrl { get; }
        Dictionary<string, string> SearchType { get; }

    }
}
