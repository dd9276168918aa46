/*
 * Code-behind for the interval editor; the config object assigns itself as DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using DaldaVia.Data;
using DaldaVia.Common;

namespace DaldaVia.SignalTracker
{
	public partial class TimedSignalTrackerConfigUI : UserControl
	{
		public TimedSignalTrackerConfigUI()
		{
			this.InitializeComponent();
		}
	}
}
