/*
 * Asset holding a prop's sprite, name and motion settings. It adds no behavior; it only stores
 * inspector-set values that other code reads.
 */
using DG.Tweening;
using UnityEngine;
using I2.Loc;

[CreateAssetMenuAttribute(fileName = "New Prop Content", menuName = "Content/Prop Content")]
public class PropContentObject : ContentObject
{
    [Header("Properties")]
    public string PropName = "";

    public Sprite PropSprite;

    [Header("Values")]
    [Tooltip("Multiplied by wind speed")]
    public float Speed = 1;
    public float RotationSpeed;

    public bool RotateOnStart;
    public bool RotateOnUpdate;
}
