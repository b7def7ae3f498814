// Stand-in for the GoKit tween package: Go.to moves a transform's position over time with an ease, then calls its handler.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Only Linear and SineOut exist here, while GoKit's ease enum offers many more.
/// </summary>
public enum GoEaseType { Linear, SineOut }

public class GoTweenConfig
{
	internal Vector3 _position;
	internal bool _relative;
	internal GoEaseType _ease;
	public GoTweenConfig position(Vector3 endValue, bool isRelative) { _position = endValue; _relative = isRelative; return this; }
	public GoTweenConfig setEaseType(GoEaseType easeType) { _ease = easeType; return this; }
}

public abstract class AbstractGoTween
{
	internal Action<AbstractGoTween> _onComplete;
	public void setOnCompleteHandler(Action<AbstractGoTween> onComplete) { _onComplete = onComplete; }
}

/// <summary>
/// Unlike GoKit's tween, this one has no pause, play or destroy.
/// </summary>
public class GoTween : AbstractGoTween { }

public static class Go
{
	class Runner : MonoBehaviour { }
	static Runner _runner;

	public static GoTween to(Transform target, float duration, GoTweenConfig config)
	{
		if (_runner == null)
		{
			var go = new GameObject("GoKit");
			UnityEngine.Object.DontDestroyOnLoad(go);
			_runner = go.AddComponent<Runner>();
		}
		var tween = new GoTween();
		_runner.StartCoroutine(Run(tween, target, duration, config));
		return tween;
	}

	static IEnumerator Run(GoTween tween, Transform target, float duration, GoTweenConfig config)
	{
		Vector3 from = target.position;
		Vector3 to = config._relative ? from + config._position : config._position;
		for (float t = 0; t < duration && target != null; )
		{
			yield return null;
			t = Math.Min(duration, t + Time.deltaTime);
			float k = t / duration;
			if (config._ease == GoEaseType.SineOut) k = (float)Math.Sin(k * Math.PI / 2);
			if (target != null) target.position = Vector3.Lerp(from, to, k);
		}
		if (tween._onComplete != null) tween._onComplete(tween);
	}
}
