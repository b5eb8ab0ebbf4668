/*
 * Inspector-editable threshold, scale factor and spacing for shrinking a grid.
 */
using UnityEngine;

[System.Serializable]
public class GridLayoutResizeValues
{
    public int RowsGreaterThanDownsize = 2;
    public float SizeReduction = 0.75f;
    public Vector2 Spacing = Vector2.zero;
}
