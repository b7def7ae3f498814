// Stand-in for UnityEngine.AudioSource and AudioClip: nothing is heard; a source keeps its clip, volume and whether it plays.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		// A blank clip: one second of silence.
		public float length { get; set; } = 1;
	}

	public class AudioSource : Behaviour
	{
		bool _playing;
		float _from, _until;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public bool loop { get; set; }
		public bool isPlaying { get { return _playing && Time.time >= _from && (loop || Time.time < _until); } }
		public void Play() { PlayDelayed(0); }
		public void PlayDelayed(float delay)
		{
			_playing = clip != null;
			_from = Time.time + delay;
			_until = _from + (clip != null ? clip.length : 0);
		}
		public void Stop() { _playing = false; }
	}
}
