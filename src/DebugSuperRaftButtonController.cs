/*
 * A debug UI button that shows a super raft's default icon and, when pressed, sets up that raft
 * for the local player. The press reads both the canvas and the raft, so both must be set first.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugSuperRaftButtonController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Image superRaftImage;

    private DebugCanvasController debugCanvas;
    private RaftContentObject superRaftContent;
    private Transform trans;

    private void Awake()
    {
        trans = this.transform;
    }

    public void SetDebugCanvas(DebugCanvasController _debugCanvas)
    {
        debugCanvas = _debugCanvas;
    }

    public void SetSuperRaft(RaftContentObject _raft)
    {
        superRaftContent = _raft;

        superRaftImage.sprite = superRaftContent.GetIcon(ContentIconType.Default);
    }

    public void SetTransformParent(Transform _parentTrans)
    {
        trans.SetParent(_parentTrans);
        // SetParent keeps world scale by default, so local scale is reset to one under the new
        // parent.
        trans.localScale = Vector3.one;
    }

    public void DebugObtainSuperRaft()
    {
        if (debugCanvas.CanDoStuff() && superRaftContent != null)
        {
            GameManager.Instance.GetLocalGamePlayer().SetupSuperRaftContent(superRaftContent);
        }
    }
}
