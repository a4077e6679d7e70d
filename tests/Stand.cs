using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Net;
using Contract;

/// <summary>
/// Starts the websites' stand-in on a free 127.0.0.1 port, points the proxy setting at it, and
/// composes the collectors from the program's AddIn folder as MainWindow.Compose does.
/// </summary>
public class Stand
{
	[ImportMany]
	public IEnumerable<IMovieWebsite> websites { get; set; }

	private static readonly Stand stand = new Stand();

	private Stand()
	{
		WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", Sites.Server.Start(0));
		string addIn = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "moreYun", "bin", "Debug", "AddIn");
		AttributedModelServices.ComposeParts(new CompositionContainer(new DirectoryCatalog(addIn)), new object[] { this });
	}

	public static IMovieWebsite Site(string name)
	{
		return stand.websites.Single(w => w.WebsiteName == name);
	}

	/// <summary>
	/// A category's list page, as MainWindow asks for it.
	/// </summary>
	public static List<Movie> List(IMovieWebsite website, string category, int page)
	{
		return website.CollectListPage(CollectTools.ToListUrl(website.Navigation[category], page));
	}
}
