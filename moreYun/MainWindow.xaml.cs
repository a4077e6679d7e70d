/*
 * Loads movie-site plugins through MEF, lists them in a combo box, and fetches list or search
 * pages on background threads. Each load passes a pair of the site and either a list URL or a
 * keyword/page/type array into MovieCache. MovieCache looks the request up in MemoryCache and, on
 * a miss, calls GetMovies, which collects the page, binds it through the Dispatcher and starts
 * another thread that fills in each movie's details. The shared fields page and flag hold the
 * current page and whether the last request was a browse (0) or a search (1), so the paging
 * buttons repeat the same kind of request. At load, a separate thread compares the local
 * UpdateList.xml with the server's copy and offers to launch AutoUpdate.exe.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.Runtime.Caching;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace moreYun
{
	public partial class MainWindow
	{
		/// <summary>
		/// Site selected in cboWebsites; passed to every background load and to ContentWindow.
		/// </summary>
		private Contract.IMovieWebsite website;

		/// <summary>
		/// DictionaryEntry pairs of WebsiteName and plugin, in the order of websites;
		/// cboWebsites_SelectionChanged indexes it with cboWebsites.SelectedIndex, so both must
		/// keep the same order.
		/// </summary>
		private ArrayList websiteList;

		private List<Contract.Movie> MList;

		/// <summary>
		/// Filled by Compose from the parts exported in the add-in directory; enumerated when the
		/// window loads.
		/// </summary>
		[ImportMany]
		public IEnumerable<Contract.IMovieWebsite> websites
		{
			get;
			set;
		}

		/// <summary>
		/// Current page, starting at 1; btnPre_Click never leaves it below 1.
		/// </summary>
		public int page = 1;

		/// <summary>
		/// 0 after choosing a navigation item, 1 after a search; paging and site switching choose
		/// the request form by it.
		/// </summary>
		private int flag = 0;

		private string updateUrl = string.Empty;

		private string tempUpdatePath = string.Empty;

		private XmlFiles updaterXmlFiles = null;

		/// <summary>
		/// Result of CheckForUpdate; any value above zero leads to the update prompt.
		/// </summary>
		private int availableUpdate = 0;

		public MainWindow()
		{
			InitializeComponent();
			// Composition runs in the constructor so websites is filled before MetroWindow_Loaded
			// enumerates it.
			Compose();
		}

		private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			Contract.Movie movie = listViewMovies.SelectedItem as Contract.Movie;
			if (movie != null)
			{
				ContentWindow win=  new ContentWindow(movie, website);
				win.ShowDialog();
			}
		}

		private void Compose()
		{
			DirectoryCatalog catalog = new DirectoryCatalog(moreYun.Properties.Settings.Default.AddInDirectory);
			CompositionContainer container = new CompositionContainer(catalog);
			try
			{
				// Satisfies the ImportMany on websites; a rejected composition only shows its
				// message.
				AttributedModelServices.ComposeParts(container, new object[] { this });
			}
			catch (ChangeRejectedException ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
		{
			this.websiteList = new ArrayList();
			foreach (Contract.IMovieWebsite website in this.websites)
				this.websiteList.Add(new DictionaryEntry(website.WebsiteName, website));
			this.cboWebsites.ItemsSource = this.websiteList;
			this.cboWebsites.DisplayMemberPath = "Key";
			this.cboWebsites.SelectedValuePath = "Value";
			// Setting SelectedIndex raises cboWebsites_SelectionChanged, which loads the first
			// site.
			this.cboWebsites.SelectedIndex = 0;
			// The update check runs off the UI thread; it shows message boxes from there and
			// marshals only CloseWindow through the Dispatcher.
			Thread updateThread = new Thread(new ThreadStart(this.CheckUpdate));
			updateThread.Start();
		}

		private void cboWebsites_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			this.Loading.Visibility = Visibility.Visible;
			listViewMovies.Visibility = Visibility.Hidden;
			page = 1;
			website = (Contract.IMovieWebsite)((DictionaryEntry)websiteList[cboWebsites.SelectedIndex]).Value;
			// The old navigation item is saved before ItemsSource changes, so a category with the
			// same Key on the new site stays selected; e.g. "Action" selected and present on the
			// new site keeps its new index, otherwise the first item is chosen.
			object selecteditem = listBoxNav.SelectedItem;
			listBoxNav.ItemsSource = website.Navigation;
			listBoxNav.DisplayMemberPath = "Key";
			listBoxNav.SelectedValuePath = "Value";
			if (selecteditem != null)
			{
				// The cast requires the saved item to be a KeyValuePair<string, string>.
				int index = GetLstBoxItem(listBoxNav, (KeyValuePair<string, string>)selecteditem);
				if (index > -1)
				{
					listBoxNav.SelectedIndex = index;
				}
				else
					listBoxNav.SelectedIndex = 0;
			}
			else
				listBoxNav.SelectedIndex = 0;
			this.cboSearchType.ItemsSource = this.website.SearchType;
			this.cboSearchType.DisplayMemberPath = "Key";
			this.cboSearchType.SelectedValuePath = "Value";
			this.cboSearchType.SelectedIndex = 0;
			object par;
			// Browse mode reloads page 1 of the selected category; search mode repeats the current
			// keyword and type on the new site.
			if (flag == 0)
			{
				par = CollectTools.ToListUrl(listBoxNav.SelectedValue.ToString(), page);
			}
			else
				par = new object[] { txtSearchWord.Text, page, cboSearchType.SelectedValue };
			// The argument is { site, request }, the shape that MovieCache and GetMovies unpack.
			Thread thdLoad = new Thread(MovieCache);
			thdLoad.Start(new object[] { website, par });
		}

		/// <summary>
		/// Linear search by Key; returns the first matching index, or -1 when the list is empty or
		/// has no match. Items that fail the cast throw and are skipped by the empty catch.
		/// </summary>
		private int GetLstBoxItem(ListBox lstbox, KeyValuePair<string, string> selectItem)
		{
			if (!lstbox.Items.IsEmpty)
			{
				for (int i = 0; i < lstbox.Items.Count; i++)
				{
					try
					{
						if (((KeyValuePair<string, string>)lstbox.Items[i]).Key == selectItem.Key)
						{
							return i;
						}
					}
					catch (Exception)
					{

					}
				}
			}
			return -1;
		}

		private void listBoxNav_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// flag is reset even when SelectedValue is null, so later paging uses browse mode.
			flag = 0;
			if (listBoxNav.SelectedValue != null)
			{
				page = 1;
				txtPage.Text = page.ToString();
				this.Loading.Visibility = Visibility.Visible;
				listViewMovies.Visibility = Visibility.Hidden;
				object par = CollectTools.ToListUrl(listBoxNav.SelectedValue.ToString(), page);
				Thread thdLoad = new Thread(MovieCache);
				thdLoad.Start(new object[] { website, par });
			}
		}

		private void btnSearch_Click(object sender, RoutedEventArgs e)
		{
			// Until a navigation item is chosen again, paging repeats this search.
			flag = 1;
			page = 1;
			txtPage.Text = page.ToString();
			this.Loading.Visibility = Visibility.Visible;
			listViewMovies.Visibility = Visibility.Hidden;
			Thread thdLoad = new Thread(MovieCache);
			thdLoad.Start(new object[] { website, new object[] { this.txtSearchWord.Text, page, this.cboSearchType.SelectedValue } });
		}

		private void txtSearchWord_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				// Enter in the keyword box runs the same search as the button.
				btnSearch_Click(sender, e);
			}
		}

		private void btnPre_Click(object sender, RoutedEventArgs e)
		{
			// Decrement first: a result below 1 is undone and no load starts, so Previous on page
			// 1 does nothing.
			page--;
			if (page >= 1)
			{
				txtPage.Text = page.ToString();
				this.Loading.Visibility = Visibility.Visible;
				listViewMovies.Visibility = Visibility.Hidden;
				Thread thdLoad = new Thread(MovieCache);
				if (flag == 1)
					thdLoad.Start(new object[] { website, new object[] { txtSearchWord.Text, page, cboSearchType.SelectedValue } });
				else
					thdLoad.Start(new object[] { website, CollectTools.ToListUrl(listBoxNav.SelectedValue.ToString(), page) });
			}
			else
				page = 1;
		}

		private void btnNext_Click(object sender, RoutedEventArgs e)
		{
			// No upper bound is checked here.
			page++;
			txtPage.Text = page.ToString();
			this.Loading.Visibility = Visibility.Visible;
			listViewMovies.Visibility = Visibility.Hidden;
			Thread thdLoad = new Thread(this.MovieCache);
			if (flag == 1)
				thdLoad.Start(new object[] { website, new object[] { txtSearchWord.Text, page, cboSearchType.SelectedValue } });
			else
				thdLoad.Start(new object[] { website, CollectTools.ToListUrl(listBoxNav.SelectedValue.ToString(), page) });
		}

		private delegate void DELBindListView(List<Contract.Movie> movies);
		/// <summary>
		/// Runs on a load thread. It calls CollectSearchPage when the request is a
		/// keyword/page/type array, otherwise CollectListPage with the URL string. It then starts
		/// GetMoviesInfo on another thread and binds the list on the UI thread.
		/// </summary>
		private List<Contract.Movie> GetMovies(object par)
		{
			List<Contract.Movie> movies;
			object[] parameters = par as object[];
			object url = parameters[1];
			Contract.IMovieWebsite website = parameters[0] as Contract.IMovieWebsite;
			if (url is object[])
			{
				object[] searchParameters = url as object[];
				movies = website.CollectSearchPage(searchParameters[0].ToString(),
					searchParameters[1], searchParameters[2]);
			}
			else
				movies = website.CollectListPage(url.ToString());
			// Details are collected on their own thread, so binding does not wait for each movie's
			// content page.
			Thread thdInfo = new Thread(GetMoviesInfo);
			thdInfo.Start(new object[] { website, movies });
			// Invoke is synchronous, so the list is shown before MovieCache caches it.
			if (!this.Dispatcher.CheckAccess())
				this.Dispatcher.Invoke(new DELBindListView(this.BindListView), new object[] { movies });
			else
				BindListView(movies);
			return movies;
		}

		private void GetMoviesInfo(object par)
		{
			object[] parameters = par as object[];
			Contract.IMovieWebsite website = parameters[0] as Contract.IMovieWebsite;
			List<Contract.Movie> movies = parameters[1] as List<Contract.Movie>;
			Contract.Movie m;
			// Each movie is copied to m because a foreach variable cannot be passed by ref;
			// Introduce is then stripped of HTML on whatever m refers to after the call.
			foreach (Contract.Movie mvs in movies)
			{
				m = mvs;
				website.CollectContentPage(ref m, m.ContentUrl);
				m.Introduce = CollectTools.RemoveAllHtml(m.Introduce);
			}
		}

		private void UpdateMovies(List<Contract.Movie> movies)
		{
			MList = movies;
		}

		/// <summary>
		/// Runs on the UI thread: stores the list, shows it and hides the loading indicator.
		/// </summary>
		private void BindListView(List<Contract.Movie> movies)
		{
			UpdateMovies(movies);
			listViewMovies.ItemsSource = MList;
			listViewMovies.Visibility = Visibility.Visible;
			this.Loading.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// Thread entry for every load, with par shaped as { site, request }. The cache key is the
		/// site's SearchUrl followed by the request text, so an identical request on two sites gets
		/// two keys.
		/// </summary>
		private void MovieCache(object par)
		{
			string cacheKey;
			object[] parameters = par as object[];
			object url = parameters[1];
			Contract.IMovieWebsite website = parameters[0] as Contract.IMovieWebsite;
			if (url is object[])
			{
				// Search parameters are joined with a line break after each: keyword "abc", page 2 and
				// type "1" give "abc\n2\n1\n", which is then prefixed with the site's SearchUrl.
				object[] searchParameters = url as object[];
				StringBuilder strBuilder = new StringBuilder();
				foreach (object o in searchParameters)
				{
					strBuilder.Append(o).Append('\n');
				}
				cacheKey = strBuilder.ToString();
			}
			else
				cacheKey = url.ToString();
			cacheKey = website.SearchUrl + cacheKey;
			// MemoryCache.Default is shared by the whole process, and a new CacheItemPolicy sets
			// no expiration, so entries stay until the cache itself evicts them.
			ObjectCache cache = MemoryCache.Default;
			List<Contract.Movie> movies = cache[cacheKey] as List<Contract.Movie>;
			if (movies == null)
			{
				CacheItemPolicy policy = new CacheItemPolicy();
				// GetMovies binds the list itself, so only the cache-hit path binds here.
				movies = GetMovies(par);
				cache.Set(cacheKey, movies, policy);
			}
			else
			{
				// Cache hit: binds without refetching and without starting GetMoviesInfo again.
				if (!this.Dispatcher.CheckAccess())
					this.Dispatcher.Invoke(new DELBindListView(this.BindListView), new object[] { movies });
				else
					BindListView(movies);
			}
		}
		/// <summary>
		/// 显示关于窗体
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnAbout_Click(object sender, RoutedEventArgs e)
		{
			AboutWindow win = new AboutWindow();
			win.Show();
		}

		private delegate void DelUpdate();

		private void btnUpdate_Click(object sender, RoutedEventArgs e)
		{
			Process.Start("AutoUpdate.exe");
		}

		private void CloseWindow()
		{
			this.Close();
		}

		private void CheckUpdate()
		{
			string path = AppDomain.CurrentDomain.BaseDirectory + @"\UpdateList.xml";
			string destPath = string.Empty;
			try
			{
				// A missing or malformed file ends the check with a message and closes the window.
				updaterXmlFiles = new XmlFiles(path);
			}
			catch
			{
				MessageBox.Show("配置文件出错!", "错误");
				this.Dispatcher.Invoke(new DelUpdate(this.CloseWindow), null);
				return;
			}
			updateUrl = updaterXmlFiles.GetNodeValue("//Url");
			AppUpdater updater = new AppUpdater();
			// The server list is expected at the Url node's text followed by "/UpdateList.xml".
			updater.UpdaterUrl = updateUrl + "/UpdateList.xml";
			try
			{
				// The temp folder name comes from the Application node's applicationId attribute;
				// e.g. "app" gives %Temp%\_app_y_x_m_\. Any failure here or in the download shows
				// a timeout message and closes the window.
				tempUpdatePath = System.Environment.GetEnvironmentVariable("Temp") + "\\_" + updaterXmlFiles.FindNode("//Application").Attributes["applicationId"].Value + "_y_x_m_\\";
				updater.DownAutoUpdateFile(tempUpdatePath);
			}
			catch
			{
				MessageBox.Show("与服务器连接失败,操作超时!");
				this.Dispatcher.Invoke(new DelUpdate(this.CloseWindow), null);
				return;
			}
			Hashtable updateFileList;
			destPath = tempUpdatePath + "\\UpdateList.xml";
			// With no downloaded list, the check ends without a message.
			if (!File.Exists(destPath)) 
				return;
			availableUpdate = updater.CheckForUpdate(destPath, path, out updateFileList);
			if (availableUpdate > 0)
			{
				Thread.Sleep(500);
				// The result's string form "Yes" corresponds to MessageBoxResult.Yes.
				if (System.Windows.MessageBox.Show("检测到更新，要不要立刻进行更新？", "更新提示", System.Windows.MessageBoxButton.YesNo).ToString() == "Yes")
				{
					// After the updater starts, the window closes, marshalled through the
					// Dispatcher when called off the UI thread.
					Process.Start("AutoUpdate.exe");
					if (!this.Dispatcher.CheckAccess())
						this.Dispatcher.Invoke(new DelUpdate(this.CloseWindow), null);
					else
						CloseWindow();
				}
			}
		}
	}
}
