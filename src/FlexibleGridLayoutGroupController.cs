/*
 * Every 0.75 seconds, resizes the GridLayoutGroup on this object. Once the child count passes
 * amountInRow times RowsGreaterThanDownsize, cells shrink by SizeReduction and use the resize
 * spacing; otherwise they go back to the default size and spacing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FlexibleGridLayoutGroupController : MonoBehaviour
{
    #region Private Variables
    #region References
    [Header("Values")]
    [SerializeField] private int amountInRow = 12;
    [SerializeField] private float defaultIconSize = 72f;
    [SerializeField] private Vector2 defaultSpacing = Vector2.zero;
    [SerializeField] private GridLayoutResizeValues gridLayoutResizeValues = new GridLayoutResizeValues();
    #endregion
    private Vector2 spacing = Vector2.zero;
    private GridLayoutGroup gridLayoutGroup = default;
    private RectTransform rectTrans = default;
    private float size = default;
    #endregion

    #region MonoBehaviour Functions
    private void Start()
    {
        rectTrans = GetComponent<RectTransform>();
        gridLayoutGroup = GetComponent<GridLayoutGroup>();
        StartCoroutine(SlowUpdate());
    }
    #endregion

    #region Coroutines
    private IEnumerator SlowUpdate()
    {
        while(true)
        {
            yield return CoolFunctions.GetWait(0.75f);
            AdjustLayout();
        }
    }
    #endregion

    #region Layout Group Functions
    private void AdjustLayout()
    {
        // With the defaults, 12 per row times 2 rows is 24, so 25 children give cells of 72 × 0.75
        // = 54.
        if(rectTrans.childCount > amountInRow * gridLayoutResizeValues.RowsGreaterThanDownsize)
        {
            size = defaultIconSize * gridLayoutResizeValues.SizeReduction;
            spacing = gridLayoutResizeValues.Spacing;
        }
        else
        {
            size = defaultIconSize;
            spacing = defaultSpacing;
        }

        // Cells are always square.
        gridLayoutGroup.cellSize = Vector2.one * size;
        gridLayoutGroup.spacing = spacing;
    }
    #endregion
}
