/*
 * Holds the emote wheel controllers, tells each one its array slot at Start, and returns one by
 * local index.
 */
using UnityEngine;

public class EmoteManager : Singleton<EmoteManager>
{
    [Header("References")]
    [SerializeField] EmoteWheelController[] emoteWheels = new EmoteWheelController[4];

    void Start()
    {
        for (int _i = 0; _i < emoteWheels.Length; _i++)
        {
            emoteWheels[_i].SetLocalIndex(_i);
        }
    }

    void Update()
    {

    }

    public EmoteWheelController GetEmoteWheel(int _localIndex)
    {
        return emoteWheels[_localIndex];
    }
}
