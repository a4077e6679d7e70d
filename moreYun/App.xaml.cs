using System.Windows;

namespace moreYun
{
	public partial class App : Application
	{
	}
}
