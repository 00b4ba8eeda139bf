// Stand-in for the Unity engine's UI and audio components: Text, Image, Slider, Button (with the
// onClick event that the host fills), Sprite, AudioClip and AudioSource.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine {
	public class Sprite : Object { }

	public class AudioClip : Object {
		public float length;
	}

	public class AudioSource : Component {
		public AudioClip clip;
		public float volume = 1;
		float endTime = -1;
		public void Play() { endTime = clip == null ? -1 : Time.time + clip.length; }
		/// <summary>True for the clip's length after Play.</summary>
		public bool isPlaying { get { return Time.time < endTime; } }
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction();

	public class UnityEvent {
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
	}
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text = "";
		public Color color = Color.white;
	}

	public class Image : Component {
		public Sprite sprite;
	}

	public class Slider : Component {
		public float value = 1;
	}

	public class Button : Component {
		public bool interactable = true;
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public class ButtonClickedEvent : UnityEvent { }
	}
}
