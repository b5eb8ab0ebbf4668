/*
 * A debug UI button that shows a trinket's icon and, when pressed, gives that trinket to the local
 * player, tagged as a debug obtain.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugTrinketButtonController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Image trinketImage;

    private DebugCanvasController debugCanvas;
    private TrinketContentObject trinketContent;
    private Transform trans;

    private void Awake()
    {
        trans = this.transform;
    }

    public void SetDebugCanvas(DebugCanvasController _debugCanvas)
    {
        debugCanvas = _debugCanvas;
    }

    public void SetTrinket(TrinketContentObject _trinket)
    {
        trinketContent = _trinket;

        trinketImage.sprite = trinketContent.Icon;
    }

    public void SetTransformParent(Transform _parentTrans)
    {
        trans.SetParent(_parentTrans);
        // This is reset after reparenting because SetParent keeps world scale by default.
        trans.localScale = Vector3.one;
    }

    public void DebugObtainTrinket()
    {
        // Does nothing while the debug canvas refuses actions or before SetTrinket has run.
        if (debugCanvas.CanDoStuff() && trinketContent != null)
        {
            GameManager.Instance.GetLocalGamePlayer().ObtainTrinket(trinketContent, TrinketObtainMethod.Debug);
        }
    }
}
