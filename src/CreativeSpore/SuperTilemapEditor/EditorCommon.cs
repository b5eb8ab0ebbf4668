/*
 * Declares the shared editor and tilemap enums; two are [Flags] bit sets, and several pin explicit
 * starting values.
 */
namespace CreativeSpore.SuperTilemapEditor
{
	using UnityEngine;
	using System;
	using System.Text.RegularExpressions;

    #region Enums
    public enum e2DColliderType    { EdgeCollider2D, PolygonCollider2D }
	/// <summary>
	/// Each member is its own bit, so Self | Group gives 0x05 and stores both modes; no zero member
	/// is declared.
	/// </summary>
	[Flags]
	public enum eAutotilingMode    { 
        Self       = 0x01, 
        Other      = 0x02, 
        Group      = 0x04,
        EmptyCells = 0x08,
        TilemapBounds = 0x10,
		SkipOtherBrushes = 0x20
    }
	/// <summary>
	/// None is pinned to -1, so AlphaBlending takes 0 and Divide takes 4.
	/// </summary>
	public enum eBlendMode         { None = -1, AlphaBlending, Additive, Subtractive, Multiply, Divide }
	public enum eColliderType      { None = 0, _2D, _3D }
	/// <summary>
	/// Bool is pinned to 1, so Int, Float, Object and String follow as 2 through 5.
	/// </summary>
	public enum eParameterType	   { None = 0, Bool = 1, Int, Float, Object, String }
	public enum eTileCollider	   { None, Full, Polygon }
	public enum eTileColorPaintMode{ Tile, Vertex }
	[Flags]
	public enum eTileFlags { None = 0x00, Updated = 0x01, Rot90 = 0x02, FlipV = 0x04, FlipH = 0x08 }
	#endregion
}
