/*
 * Inspector asset pairing an icon sprite with a backing color, outside the ContentObject
 * hierarchy.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Icon Content", menuName = "Content/Icon Content")]
public class IconContentObject : ScriptableObject {
    [Header("Properties")]
    public Sprite IconSprite;
    public Color BackingColor = Color.white;
}
