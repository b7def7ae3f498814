// Stands in for 2D Toolkit's camera, camera anchor and the tk2dRuntime namespaces the scripts name in using directives.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	// The native resolution at 100 pixels a unit, as tk2d's defaults; the screen is that size.
	public int nativeResolutionWidth = 960;
	public int nativeResolutionHeight = 640;
	const float PixelsPerMeter = 100;

	// The screen's extents in world units, around the camera.
	public Rect ScreenExtents
	{
		get
		{
			float w = nativeResolutionWidth / PixelsPerMeter, h = nativeResolutionHeight / PixelsPerMeter;
			return new Rect(-w / 2, -h / 2, w, h);
		}
	}
}

public class tk2dCameraAnchor : MonoBehaviour { }

namespace tk2dRuntime
{
	// The namespace's marker (the scripts only name it in a using directive).
	static class Namespace { }
}

namespace tk2dRuntime.TileMap
{
	static class Namespace { }
}
