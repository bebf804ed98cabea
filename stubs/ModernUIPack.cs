// Stand-in for Modern UI Pack (Michsky.UI.ModernUIPack): the components src holds; a notification keeps its text.
using UnityEngine;

namespace Michsky.UI.ModernUIPack
{
	public class NotificationManager : MonoBehaviour
	{
		public string description = "";
		public void UpdateUI() { }
		public void OpenNotification() { }
	}

	public class DropdownMultiSelect : MonoBehaviour { }
	public class HorizontalSelector : MonoBehaviour { }
	public class WindowManager : MonoBehaviour { }
}
