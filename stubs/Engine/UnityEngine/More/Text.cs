// Stand-in for UnityEngine.TextMesh, GUIText and TextAnchor: a text is kept, not drawn.
namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
	}

	public class GUIText : Behaviour
	{
		public string text { get; set; } = "";
	}
}
