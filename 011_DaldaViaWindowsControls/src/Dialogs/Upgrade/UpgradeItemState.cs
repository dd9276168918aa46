/*
 * Lists the states an upgrade item can be in.
 */
namespace DaldaVia.Windows.Controls.Dialogs.Upgrade
{
	public enum UpgradeItemState
	{
		NotDone,
		Done,
		Skipped,
		Failed
	}
}
