using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Updates the sorting group's order every frame from its height, plus a per-object offset.
/// </summary>
public class CoolSortingGroupController : MonoBehaviour
{
    [SerializeField]
    private int offset;

    private SortingGroup sortingGroup;
    private Transform trans;

    // Awake is called when the script instance is being loaded
    private void Awake()
    {
        sortingGroup = GetComponent<SortingGroup>();
        trans = transform;
    }

    // Update is called once per frame
    private void Update()
    {
        CoolFunctions.SortingOrderUpdate(sortingGroup, trans.position.y, offset);
    }
}
