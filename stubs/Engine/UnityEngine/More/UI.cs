// Stand-in for Unity's UI: Canvas, RectTransform and UnityEngine.UI's Text, Image, Button and InputField; they keep their state, nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine
{
	public class Canvas : Behaviour { }

	// Added beside the object's Transform; its positions are the object's own.
	public class RectTransform : Transform
	{
		public new Vector3 localPosition
		{
			get { return gameObject.transform.localPosition; }
			set { gameObject.transform.localPosition = value; }
		}
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
	}

	public class Image : Graphic { }

	public class Selectable : MonoBehaviour
	{
		public bool interactable { get; set; } = true;
	}

	// The host's click invokes onClick when the button is interactable.
	public class Button : Selectable
	{
		[System.Serializable] public class ButtonClickedEvent : UnityEvent { }
		ButtonClickedEvent _onClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return _onClick; } set { _onClick = value; } }
	}

	// The host's type sets its text, which its text component shows.
	public class InputField : Selectable
	{
		public Text textComponent;
		public string text { get { return textComponent != null ? textComponent.text : ""; } set { if (textComponent != null) textComponent.text = value ?? ""; } }
	}
}
