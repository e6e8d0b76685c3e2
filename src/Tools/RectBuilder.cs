using UnityEngine;

namespace Tools
{
	/// <summary>
	/// Static class to generetae a new Rect
	/// </summary>
	public static class RectBuilder
	{
		/// <summary>
		/// Available rectangle alignments	
		/// </summary>
		public enum Alignment
		{
			TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter,
			MiddleRight, BottomLeft, BottomCenter, BottomRight
		}
		
		
		/// <summary>
		/// Return a new Rect with defined pixel X, Y, Wedith and Height
		/// </summary>
		/// <param name="screenPercentX">Screen percent x.</param>
		/// <param name="screenPercentY">Screen percenty.</param>
		/// <param name="screenPercentWidth">Screen percent width.</param>
		/// <param name="screenPercentHeight">Screen percent height.</param>
		/// <param name="alignment">Alignment.</param>
		public static Rect Get(int screenPercentX, int screenPercentY, int screenPercentWidth, int screenPercentHeight, Alignment alignment = Alignment.MiddleCenter)
		{
			// Percent arguments are whole numbers from 0 to 100; 50 on a 1920 wide screen gives x
			// = 960.
			Rect rect = new Rect(Screen.width  * screenPercentX * 0.01f,
			                     Screen.height * screenPercentY * 0.01f,
			                     Screen.width  * screenPercentWidth * 0.01f,
			                     Screen.height * screenPercentHeight * 0.01f);

			rect = Align(rect, alignment);
			return rect;
		}
		
		/// <summary>
		/// Return a new Rect with defined position as (ScreenPercent * 0.01 * screenHeigh | ScreenPercent * 0.01 * screenWidth), wdith and height
		/// </summary>
		/// <param name="screenPercentX">Screen percent x.</param>
		/// <param name="screenPercentY">Screen percent y.</param>
		/// <param name="width">Width in pixels</param>
		/// <param name="height">Height in pixels.</param>
		/// <param name="alignment">Alignment.</param>
		/// <param name="resizeX">Resize factor for x axis</param>
		/// <param name="resizeY">Resize factor for y axis</param>
		public static Rect Get(int screenPercentX, int screenPercentY, float width, float height, Alignment alignment = Alignment.MiddleCenter, float resizeX = 1.0f, float resizeY = 1.0f)
		{
			// Position is a screen percentage but size is in pixels scaled by resizeX and resizeY.
			Rect rect = new Rect(Screen.width  * screenPercentX * 0.01f,
			                     Screen.height * screenPercentY * 0.01f,
			                     width * resizeX,
			                     height * resizeY);
			
			rect = Align(rect, alignment);
			return rect;
		}

		/// <summary>
		/// Return a new Rect with defined pixel X, Y, Wedith and Height
		/// </summary>
		/// <param name="x">Position X.</param>
		/// <param name="y">Position Y.</param>
		/// <param name="width">Width in pixels.</param>
		/// <param name="height">Height in pixels.</param>
		/// <param name="alignment">Alignment.</param>
		/// <param name="resizePosition">Whether resizing is needed for rectangle position</param>
		/// <param name="resizeX">Resize factor for x axis</param>
		/// <param name="resizeY">Resize factor for y axis</param>
		public static Rect Get(float x, float y, float width, float height, Alignment alignment = Alignment.MiddleCenter, bool resizePosition = true, float resizeX = 1.0f, float resizeY = 1.0f)
		{
			// With resizePosition false, only the size is scaled and the position stays in raw
			// pixels.
			Rect rect = resizePosition ? new Rect(x * resizeX, y * resizeY, width * resizeX, height * resizeY) : new Rect(x, y, width * resizeX, height * resizeY);

			rect = Align(rect, alignment);
			return rect;
		}

		/// <summary>
		/// Aligns the rectangle as set in alignment.
		/// </summary>
		/// <returns>An aligned rectangle.</returns>
		/// <param name="given">Rectangle to align.</param>
		/// <param name="alignment">Alignment to use.</param>
		private static Rect Align(Rect given, Alignment alignment)
		{
			// The alignment names the point on the rectangle that lands on the given position,
			// read opposite to the name: TopLeft shifts the rect left and up by its full size, so
			// the point sits at its bottom right corner in GUI coordinates.
			switch (alignment)
			{
				case Alignment.TopLeft: 
					given.x -= given.width; 
					given.y -= given.height; 
					break;

				case Alignment.TopCenter: 
					given.x -= given.width * 0.5f; 
					given.y -= given.height; 
					break;

				case Alignment.TopRight: 
					given.y -= given.height; 
					break;

				case Alignment.MiddleLeft: 
					given.x -= given.width; 
					given.y -= given.height * 0.5f; 
					break;

				case Alignment.MiddleCenter: 
					given.x -= given.width * 0.5f; 
					given.y -= given.height * 0.5f; 
					break;

				case Alignment.MiddleRight: 
					given.y -= given.height * 0.5f; 
					break;

				case Alignment.BottomLeft: 
					given.x -= given.width; 
					break;

				case Alignment.BottomCenter: 
					given.x -= given.width * 0.5f; 
					break;

				// BottomRight keeps the given point as the top left corner.
				case Alignment.BottomRight: 
					break;
			}

			return given;
		}
	}
}
