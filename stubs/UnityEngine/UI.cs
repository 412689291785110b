// Stand-in for the Unity engine's UI text: it holds what a script shows, and the host prints it.
namespace UnityEngine.UI
{
	public class Text: Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; }
	}
}
