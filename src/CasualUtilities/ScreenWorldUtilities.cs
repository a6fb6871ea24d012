using UnityEngine;

namespace CasualUtilities
{
	/// <summary>
	/// Helps us know the camera's bounds
	/// </summary>
	public static class ScreenWorldUtilities
	{
		#region Fields

		// corner coordinates of the main cameras's screen rectangle
		private static Rect m_screenRect;
		// indicates if m_screenRect contains valid data
		private static bool m_bInitialized = false;
		
		#endregion
		
		#region Properties

		// screen rectangle getter (in world coordinates)
		public static Rect Rect()
		{
			// initialize (first time only)
			if (!m_bInitialized)
			{
				// get corner coordinates
				Vector3 v3A = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));
				// Corners A (bottom-left), B (bottom-right) and D (top-left) at depth 0 are
				// enough, because the rectangle is axis-aligned and needs no fourth corner.
				Vector3 v3B = Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth, 0, 0));
				Vector3 v3D = Camera.main.ScreenToWorldPoint(new Vector3(0, Camera.main.pixelHeight, 0));

				// store information
				float fWidth = v3B.x - v3A.x;
				float fHeight = v3D.y - v3A.y;
				// The origin is the bottom-left world corner, so the width and height stay
				// positive when world y points up the screen.
				m_screenRect = new Rect(v3A.x, v3A.y, fWidth, fHeight);
				// This runs once, so later camera moves, zoom or resolution changes are not
				// reflected in Rect().
				m_bInitialized = true;
			}

			// return screen rectangle
			return m_screenRect;
		}

		#endregion
		
		#region Methods

		// screen width getter
		public static float ScreenWidth()
		{
			// This is in pixels of the main camera's viewport, not world units.
			return Camera.main.pixelWidth;
		}

		// screen height getter
		public static float ScreenHeight()
		{
			return Camera.main.pixelHeight;
		}

		// convert a coordinate from screen space to world space
		public static Vector3 ScreenToWorld(Vector3 p_v3ScreenPosition)
		{
			return Camera.main.ScreenToWorldPoint(p_v3ScreenPosition);
		}

		// get the position of the mouse in world space
		public static Vector3 MousePositionInWorld()
		{
			// get current position in screen coordinates
			Vector3 v3MousePos = Input.mousePosition;
			// The depth is forced to 0 and only the mouse x and y are used.
			return ScreenToWorld(new Vector3(v3MousePos.x, Input.mousePosition.y, 0));
		}

		// convert a coordinate from world space to screen space
		public static Vector3 WorldToScreen(Vector3 p_v3WorldPosition)
		{
			// convert coordinate
			return Camera.main.WorldToScreenPoint(p_v3WorldPosition);
		}

		// determine whether a world position is out of the screen
		public static bool IsOutOfScreen(Vector3 p_v3WorldPosition)
		{
			Vector3 v3ScreenPos = WorldToScreen(p_v3WorldPosition);
			// Edges count as on screen: x equal to 0 or to the width returns false.
			return v3ScreenPos.x < 0 || v3ScreenPos.x > ScreenWidth() || v3ScreenPos.y < 0 || v3ScreenPos.y > ScreenHeight();
		}

		#endregion
	}
}
