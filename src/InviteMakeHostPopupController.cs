/*
 * Popup that focuses its first button on setup; choosing to host flags the queue as hosting a
 * lobby, sets the lobby type to private, then closes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using Torrolin.Works;

public class InviteMakeHostPopupController : MessagePopupController
{
    public void Setup()
    {
        if (firstSelectedButton != null)
        {
            MainManager.Instance.SetEventSystemButton(firstSelectedButton);
        }
    }

    public void StartHosting()
    {
        QueueManager.Instance.SetIsHostingLobby(true);
        APIManager.Instance.GetAPIHandlerModule().GetComponent<SRBTAPIHandlerModuleBase>().SetHostLobbyType(HostLobbyType.Private);
        Close();
    }
}
