using UnityEngine;

/// <summary>
/// Updates the sprite's sorting order every frame from its height, plus a per-object offset, so
/// moving objects stay correctly layered.
/// </summary>
public class CoolSortingSpriteController : MonoBehaviour
{
    [SerializeField]
    private int offset;

    private SpriteRenderer sr;
    private Transform trans;

    // Awake is called when the script instance is being loaded
    private void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
        trans = transform;
    }

    // Update is called once per frame
    private void Update()
    {
        CoolFunctions.SortingOrderUpdate(sr, trans.position.y, offset);
    }
}
