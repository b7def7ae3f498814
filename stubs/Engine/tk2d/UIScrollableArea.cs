// Stands in for 2D Toolkit's scrollable area (with this project's OnDisableScroll/scrollDisabled change) and UI layout: lengths, scroll value and content position; the host drags it.
using System;
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
	public enum Axes { XAxis, YAxis }

	[field: NonSerialized] public event Action<tk2dUIScrollableArea> OnScroll;
	// This project's change to tk2d: a drag across the scroll axis stops scrolling and picks what is under the touch.
	[field: NonSerialized] public event Action<Vector3> OnDisableScroll;
	public bool scrollDisabled;

	public Axes scrollAxes = Axes.YAxis;
	float _contentLength = 1, _visibleAreaLength = 1, _percent;
	GameObject _contentContainer;

	// The scene's content object; a blank active child when the scene gave none.
	public GameObject contentContainer
	{
		get
		{
			if (_contentContainer == null)
			{
				_contentContainer = new GameObject("contentContainer") { SceneMade = gameObject.SceneMade };
				_contentContainer.transform.SetParent(transform, false);
			}
			return _contentContainer;
		}
		set { _contentContainer = value; }
	}

	public float ContentLength
	{
		get { return _contentLength; }
		set { LengthsChange(value, _visibleAreaLength); }
	}
	public float VisibleAreaLength
	{
		get { return _visibleAreaLength; }
		set { LengthsChange(_contentLength, value); }
	}
	// The lengths change, the scrolled distance stays.
	void LengthsChange(float content, float visible)
	{
		float v = content - visible != 0 ? (_contentLength - _visibleAreaLength) * Value / (content - visible) : 0;
		_contentLength = content;
		_visibleAreaLength = visible;
		Value = v;
	}

	public float Value
	{
		get { return Clamp01(_percent); }
		set
		{
			value = Clamp01(value);
			if (value != _percent)
			{
				_percent = value;
				OnScroll?.Invoke(this);
			}
			SetContentPosition();
		}
	}
	public void SetScrollPercentWithoutEvent(float newScrollPercent)
	{
		_percent = Clamp01(newScrollPercent);
		SetContentPosition();
	}
	public void ResetScroll() { Value = 0; }

	// The content's length along the axis: from the container's origin to its farthest child, sprites by their size.
	public float MeasureContentLength()
	{
		Transform t = contentContainer.transform;
		float min = 0, max = 0;
		bool any = false;
		foreach (Transform c in t.GetComponentsInChildren<Transform>())
		{
			if (c == t) continue;
			Vector3 p = t.InverseTransformPoint(c.position);
			float at = scrollAxes == Axes.XAxis ? p.x : p.y, half = 0;
			foreach (tk2dBaseSprite s in c.GetComponents<tk2dBaseSprite>())
			{
				Vector3 size = s.GetBounds().size;
				half = (scrollAxes == Axes.XAxis ? size.x : size.y) * 0.5f;
			}
			min = Math.Min(min, at - half);
			max = Math.Max(max, at + half);
			any = true;
		}
		if (any) return max - min;
		Debug.LogError("Unable to measure content length");
		return VisibleAreaLength * 0.9f;
	}

	// For the host: a drag from one point to another (world units) that began on the area or its content.
	// Along the scroll axis it scrolls; across it, scrolling stops and OnDisableScroll fires with the start point.
	public bool SimulateDrag(Vector3 from, Vector3 to)
	{
		if (this == null || !isActiveAndEnabled || scrollDisabled) return false;
		float along = scrollAxes == Axes.XAxis ? to.x - from.x : to.y - from.y;
		float across = scrollAxes == Axes.XAxis ? to.y - from.y : to.x - from.x;
		try
		{
			if (Math.Abs(across) > Math.Abs(along))
			{
				scrollDisabled = true;
				OnDisableScroll?.Invoke(from);
			}
			else if (_contentLength > _visibleAreaLength)
				Value = _percent + (scrollAxes == Axes.XAxis ? -along : along) / (_contentLength - _visibleAreaLength);
		}
		catch (Exception e) { Debug.LogException(e); }
		return true;
	}

	void SetContentPosition()
	{
		Transform t = contentContainer.transform;
		Vector3 p = t.localPosition;
		float pos = Math.Max(0, (_contentLength - _visibleAreaLength) * Value);
		if (scrollAxes == Axes.XAxis) p.x = -pos; else p.y = pos;
		t.localPosition = p;
	}

	static float Clamp01(float v) { return v < 0 ? 0 : v > 1 ? 1 : v; }
}

public class tk2dUILayout : MonoBehaviour
{
	// The layout's box in local units (tk2d's defaults; the host may set the scene's).
	Vector3 bMin = new Vector3(0, -1, 0), bMax = new Vector3(1, 0, 0);

	public Vector3 GetMinBounds() { return bMin; }
	public Vector3 GetMaxBounds() { return bMax; }
	public void SetBounds(Vector3 pMin, Vector3 pMax) { bMin = pMin; bMax = pMax; }
}
