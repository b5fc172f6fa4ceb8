/*
 * Defines the enums TextMeshPro text uses for masking, texture mapping, vertex order, alignment
 * and render flags. TextAlignmentOptions is built from the two underscore enums: each value ORs
 * one horizontal flag with one vertical flag. Horizontal flags sit in the low byte and vertical
 * flags start at 0x100, so the two never overlap and one int carries both axes.
 */
using System;

namespace TMPro
{
	/// <summary>
	/// Chooses whether masking offsets are read as a percentage or as pixels.
	/// </summary>
	public enum MaskingOffsetMode
	{
		Percentage,
		Pixel
	}

	public enum MaskingTypes
	{
		MaskOff,
		MaskHard,
		MaskSoft
	}

	public enum TextureMappingOptions
	{
		Character,
		Line,
		Paragraph,
		MatchAspect
	}

	public enum VertexSortingOrder
	{
		Normal,
		Reverse
	}

	/// <summary>
	/// A member's horizontal part is its value masked with 0xFF, and its vertical part is the value
	/// masked with 0xFF00. For example, TopLeft is 0x1 | 0x100 = 0x101 and BottomRight is 0x4 |
	/// 0x400 = 0x404.
	/// </summary>
	public enum TextAlignmentOptions
	{
		TopLeft = _HorizontalAlignmentOptions.Left | _VerticalAlignmentOptions.Top,
		Top = _HorizontalAlignmentOptions.Center | _VerticalAlignmentOptions.Top,
		TopRight = _HorizontalAlignmentOptions.Right | _VerticalAlignmentOptions.Top,
		TopJustified = _HorizontalAlignmentOptions.Justified | _VerticalAlignmentOptions.Top,
		TopFlush = _HorizontalAlignmentOptions.Flush | _VerticalAlignmentOptions.Top,
		Left = _HorizontalAlignmentOptions.Left | _VerticalAlignmentOptions.Middle,
		Center = _HorizontalAlignmentOptions.Center | _VerticalAlignmentOptions.Middle,
		Right = _HorizontalAlignmentOptions.Right | _VerticalAlignmentOptions.Middle,
		Justified = _HorizontalAlignmentOptions.Justified | _VerticalAlignmentOptions.Middle,
		Flush = _HorizontalAlignmentOptions.Flush | _VerticalAlignmentOptions.Middle,
		BottomLeft = _HorizontalAlignmentOptions.Left | _VerticalAlignmentOptions.Bottom,
		Bottom = _HorizontalAlignmentOptions.Center | _VerticalAlignmentOptions.Bottom,
		BottomRight = _HorizontalAlignmentOptions.Right | _VerticalAlignmentOptions.Bottom,
		BottomJustified = _HorizontalAlignmentOptions.Justified | _VerticalAlignmentOptions.Bottom,
		BottomFlush = _HorizontalAlignmentOptions.Flush | _VerticalAlignmentOptions.Bottom,
		BaselineLeft = _HorizontalAlignmentOptions.Left | _VerticalAlignmentOptions.Baseline,
		Baseline = _HorizontalAlignmentOptions.Center | _VerticalAlignmentOptions.Baseline,
		BaselineRight = _HorizontalAlignmentOptions.Right | _VerticalAlignmentOptions.Baseline,
		BaselineJustified = _HorizontalAlignmentOptions.Justified | _VerticalAlignmentOptions.Baseline,
		BaselineFlush = _HorizontalAlignmentOptions.Flush | _VerticalAlignmentOptions.Baseline,
		/// <summary>
		/// Midline rows take the vertical Geometry flag, so MidlineLeft is 0x1 | 0x1000 = 0x1001.
		/// </summary>
		MidlineLeft = _HorizontalAlignmentOptions.Left | _VerticalAlignmentOptions.Geometry,
		Midline = _HorizontalAlignmentOptions.Center | _VerticalAlignmentOptions.Geometry,
		MidlineRight = _HorizontalAlignmentOptions.Right | _VerticalAlignmentOptions.Geometry,
		MidlineJustified = _HorizontalAlignmentOptions.Justified | _VerticalAlignmentOptions.Geometry,
		MidlineFlush = _HorizontalAlignmentOptions.Flush | _VerticalAlignmentOptions.Geometry,
		/// <summary>
		/// Capline rows use 0x2000, which makes CaplineFlush = 0x10 | 0x2000 = 0x2010, the largest
		/// value in this enum.
		/// </summary>
		CaplineLeft = _HorizontalAlignmentOptions.Left | _VerticalAlignmentOptions.Capline,
		Capline = _HorizontalAlignmentOptions.Center | _VerticalAlignmentOptions.Capline,
		CaplineRight = _HorizontalAlignmentOptions.Right | _VerticalAlignmentOptions.Capline,
		CaplineJustified = _HorizontalAlignmentOptions.Justified | _VerticalAlignmentOptions.Capline,
		CaplineFlush = _HorizontalAlignmentOptions.Flush | _VerticalAlignmentOptions.Capline
	}

	// Enum to store horizontal text alignment options
	public enum _HorizontalAlignmentOptions
	{
		/// <summary>
		/// Each flag is its own bit, from 0x1 to 0x20, all below 0x100, so none collides with a
		/// vertical flag when ORed.
		/// </summary>
		Left = 0x1,
		Center = 0x2,
		Right = 0x4,
		Justified = 0x8,
		Flush = 0x10,
		Geometry = 0x20
	}

	// Enum to store vertical text alignment options
	public enum _VerticalAlignmentOptions
	{
		/// <summary>
		/// Vertical flags are single bits from 0x100 to 0x2000, clear of the horizontal byte.
		/// </summary>
		Top = 0x100,
		Middle = 0x200,
		Bottom = 0x400,
		Baseline = 0x800,
		Geometry = 0x1000,
		Capline = 0x2000
	}

	public enum TextRenderFlags
	{
		/// <summary>
		/// Render sets all eight low bits (0xFF), while DontRender is zero and so is the default.
		/// </summary>
		DontRender = 0x0,
		Render = 0xFF
	}
}
