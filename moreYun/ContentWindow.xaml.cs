using System.Collections.Generic;
using System.Threading;
using System.Windows;

namespace moreYun
{
	public partial class ContentWindow
	{
		private Contract.Movie movie;

		private Contract.IMovieWebsite website;

		public ContentWindow(Contract.Movie movie, Contract.IMovieWebsite website)
		{
			InitializeComponent();
			this.movie = movie;
			this.website = website;
			this.DataContext = movie;
		}

		private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
		{
			// The content and play pages are fetched off the UI thread, as MainWindow does.
			Thread thdCollect = new Thread(CollectMovie);
			thdCollect.Start();
		}

		private delegate void DelShowMovie();

		private void CollectMovie()
		{
			Contract.Movie m = movie;
			website.CollectContentPage(ref m, m.ContentUrl);
			website.CollectPlayPage(ref m, m.PlayUrl);
			m.Introduce = CollectTools.RemoveAllHtml(m.Introduce);
			movie = m;
			this.Dispatcher.Invoke(new DelShowMovie(this.ShowMovie), null);
		}

		private void ShowMovie()
		{
			// Movie raises no change events, so the binding is renewed.
			this.DataContext = null;
			this.DataContext = movie;
			// The play list reads ===source$$$entry---entry---: each source's name, then its entries.
			List<string> lines = new List<string>();
			foreach (string source in CollectTools.Split(movie.PlayList ?? string.Empty, "==="))
			{
				string[] parts = CollectTools.Split(source, "$$$");
				lines.Add(parts[0]);
				for (int i = 1; i < parts.Length; i++)
				{
					foreach (string entry in CollectTools.Split(parts[i], "---"))
						lines.Add("    " + entry);
				}
			}
			listPlay.ItemsSource = lines;
			listDownload.ItemsSource = CollectTools.Split(movie.DownloadList ?? string.Empty, "---");
		}
	}
}
