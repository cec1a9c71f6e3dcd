/*
 * Code-behind for a popup shown as the balloon of an H.NotifyIcon taskbar icon. The constructor
 * carries on even if loading the XAML throws. Clicking the close image finds the hosting
 * TaskbarIcon and closes its balloon.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using H.NotifyIcon;

namespace AftermathClient.Views
{
	/// <summary>
	/// Interaction logic for AftermathAPIErrorPopup.xaml
	/// </summary>
	public partial class AftermathAPIErrorPopup
	{
		// ===========================================================
		// Constructors
		// ===========================================================

		public AftermathAPIErrorPopup()
		{
			try
			{
				InitializeComponent();
			}
			catch (Exception x)
			{

			}
		}

		// ===========================================================
		// Private methods
		// ===========================================================

		private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
		{
			TaskbarIcon taskbar = TaskbarIcon.GetParentTaskbarIcon(this);
			taskbar.CloseBalloon();
		}

	}
}
