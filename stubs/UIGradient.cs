// Stand-in for the UIGradient effect of Modern UI Pack (UnityEngine.UI.Michsky.UI.ModernUIPack): keeps its gradient.
namespace UnityEngine.UI.Michsky.UI.ModernUIPack
{
	public class UIGradient : MonoBehaviour
	{
		public Gradient gradient = new Gradient();
	}
}
