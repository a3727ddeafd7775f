/*
 * Bit flags pick any combination of a rectangle's four corners.
 */
using System;

namespace AVVID.XML
{
	[Flags]
	public enum RectangleEdgeFilter
	{
		None = 0,
		TopLeft = 1,
		TopRight = 2,
		BottomLeft = 4,
		BottomRight = 8,
		All = TopLeft|TopRight|BottomLeft|BottomRight
	}
}
