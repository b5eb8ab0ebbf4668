/*
 * Mirrors a sprite child to the other side of its parent by flipping its sprite, local x position
 * and z rotation against the values it had in Awake.
 */
using UnityEngine;

public class EnemyStickOutController : MonoBehaviour
{
    private Transform trans;
    private SpriteRenderer sr;

    private float xStart = 0;
    private float angleStart = 0;
    private bool flipXStart = false;

    void Awake()
    {
        sr = GetComponent<SpriteRenderer>();

        trans = transform;

        xStart = trans.localPosition.x;
        angleStart = trans.localEulerAngles.z;
        flipXStart = sr.flipX;
    }


    private void Update()
    {
        
    }


    public void ToggleSprite(bool _on)
    {
        sr.enabled = _on;
    }

    public void ToggleSpriteFlipX(bool _flip)
    {
        // Inverts the request when the sprite started flipped, so true always means the opposite
        // of the starting look.
        sr.flipX = flipXStart ? !_flip : _flip;
        // For example, xStart 0.5 and angleStart 30 with _flip true give x -0.5 and angle -30,
        // with local z set to 0.
        trans.localPosition = new Vector3(_flip ? -xStart : xStart, trans.localPosition.y, 0);
        trans.localEulerAngles = new Vector3(0, 0, _flip ? -angleStart : angleStart);
    }

    public Transform GetTransform() { return trans; }
}
