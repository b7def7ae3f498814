// Stand-in for UnityEngine.ParticleSystem: no particles; it keeps its emission flag and plays for its duration of game time from when it is first seen or played.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool _playing = true;
		float _since;
		int _sinceOf;
		public bool enableEmission { get; set; } = true;
		public bool loop { get; set; }
		public float duration { get; set; } = 1;

		/// <summary>
		/// Unity simulates particles; here isPlaying follows game time alone.
		/// </summary>
		public bool isPlaying
		{
			get
			{
				if (_sinceOf != GetInstanceID()) Restart();
				return _playing && (loop || Time.time - _since < duration);
			}
		}
		void Restart()
		{
			_since = Time.time;
			_sinceOf = GetInstanceID();
		}
		public void Play()
		{
			_playing = true;
			Restart();
		}
		public void Stop() { _playing = false; }
	}
}
