/*
 * At start, pairs each locker with a player slot and sprite set by array position.
 */
using UnityEngine;

public class GroupLockerController : MonoBehaviour
{
    [Header("Lockers")]
    [SerializeField] LockerController[] lockers = new LockerController[4];
    [SerializeField] LockerSpriteContentObject[] lockerSpriteContents = new LockerSpriteContentObject[4];

    // Start is called before the first frame update
    void Start()
    {
        for (int i=0; i < lockers.Length; i++)
        {
            // Locker i gets player index i and lockerSpriteContents[i], so that array needs at
            // least as many entries as lockers.
            lockers[i].SetPlayerIndex(i);
            lockers[i].SetLockerSpriteContent(lockerSpriteContents[i]);
        }
    }
}
