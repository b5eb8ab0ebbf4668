/*
 * Scales this object uniformly to cover the orthographic camera found on itself or a parent,
 * treating width and height as its unscaled size. It recomputes every frame, so zoom and aspect
 * changes are followed.
 */
using UnityEngine;

public class BackgroundController : MonoBehaviour
{
    //References
    [Header("Properties")]
    [SerializeField] private float height = 1;
    [SerializeField] private float width = 1;

    //Private variables
    private Camera cam;

    #region Unity Functions
    private void Awake()
    {
        cam = GetComponentInParent<Camera>();
        Resize();
    }

    private void Start()
    {
        Resize();
    }

    private void Update()
    {
        Resize();
    }
    #endregion

    #region Public Functions
    public void Resize()
    {
        var camHeight = 2f * cam.orthographicSize;
        var scale = (camHeight * cam.aspect) / width;
        transform.localScale = new Vector3(scale, scale, 1);
        // Fitting to width can leave a vertical gap: size 5, aspect 1, width 2 and height 1 give
        // scale 5, covering only 5 of 10, so the scale becomes 10.
        if (height * scale < camHeight)
        {
            scale = camHeight / height;
            transform.localScale = new Vector3(scale, scale, 1);
        }
    }
    #endregion
}
