// Stand-in for the MahApps.Metro UI library, which the package registry here does not serve:
// only the two types that the program's windows use, as plain WPF controls.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
	public class MetroWindow : Window
	{
	}

	/// <summary>
	/// A busy indicator: shown while IsActive is true.
	/// </summary>
	public class ProgressRing : Control
	{
		public static readonly DependencyProperty IsActiveProperty =
			DependencyProperty.Register("IsActive", typeof(bool), typeof(ProgressRing), new PropertyMetadata(false));

		public bool IsActive
		{
			get { return (bool)GetValue(IsActiveProperty); }
			set { SetValue(IsActiveProperty, value); }
		}
	}
}
