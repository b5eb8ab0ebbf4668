/*
 * Asset pairing a character with an ordered list of content items. It only stores inspector-set
 * data.
 */
using DG.Tweening;
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "New Punch Card Content", menuName = "Content/Punch Card Content")]
public class PunchCardContentObject : ContentObject
{
    [Header("Properties")]
    public CharacterType Character;

    public List<ContentObject> PunchCardItems = new List<ContentObject>();
}
