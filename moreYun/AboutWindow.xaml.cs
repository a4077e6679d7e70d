/*
 * Shows the executing assembly's version in the about window's text.
 */
using System.Reflection;

namespace moreYun
{
	public partial class AboutWindow
	{
		public AboutWindow()
		{
			InitializeComponent();
			txtVersion.Text = "版本：" + Assembly.GetExecutingAssembly().GetName().Version;
		}
	}
}
