// Does the host's part for the collectors, since the WPF program can't run here: composes them
// from AddIn/ as MainWindow.Compose does, collects a category's list page or a search, then each
// movie's content page and play page, and prints the movies.
// example.exe SITE list CATEGORY PAGE | example.exe SITE search WORD PAGE
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using Contract;

class Example
{
	[ImportMany]
	public IEnumerable<IMovieWebsite> websites { get; set; }

	static void Main(string[] args)
	{
		Example host = new Example();
		AttributedModelServices.ComposeParts(new CompositionContainer(new DirectoryCatalog("AddIn")), new object[] { host });
		IMovieWebsite website = host.websites.First(w => w.WebsiteName == args[0]);
		int page = int.Parse(args[3]);
		List<Movie> movies = args[1] == "search"
			? website.CollectSearchPage(args[2], page, website.SearchType.Values.First())
			: website.CollectListPage(CollectTools.ToListUrl(website.Navigation[args[2]], page));
		foreach (Movie m in movies)
		{
			Movie movie = m;
			website.CollectContentPage(ref movie, movie.ContentUrl);
			website.CollectPlayPage(ref movie, movie.PlayUrl);
			foreach (PropertyInfo property in typeof(Movie).GetProperties())
				Console.WriteLine(property.Name + ": " + property.GetValue(movie, null));
			Console.WriteLine();
		}
	}
}
