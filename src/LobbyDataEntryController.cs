/*
 * Shows one entry in a lobby list. Setters store the lobby ID and name and parse the character,
 * skin and party size strings into a LobbyDisplayData. Setup then turns that data into a character
 * icon and visible crew icons, so the setters need to run first. JoinLobby asks QueueManager to
 * join the stored lobby ID.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LobbyDataEntryController : MonoBehaviour
{
    [Header("Data")]
    [SerializeField] ulong lobbyID;
    [SerializeField] string lobbyName;
    LobbyDisplayData lobbyDisplayData = new LobbyDisplayData();

    [Header("References")]
    [SerializeField] TMP_Text lobbyNameText = null;
    [SerializeField] Image characterIcon = null;
    [SerializeField] Image[] crewMateIcons = null;

    void Update()
    {

    }

    public void JoinLobby()
    {
        QueueManager.Instance.RequestJoinLobbyFromList(lobbyID);
    }

    public void Setup()
    {
        // The parsed indexes are used directly to look up the character and then its skin.
        SkinContentObject skinContent = ContentManager.Instance.GetCharacter(lobbyDisplayData.GetCharacterIndex()).Skins[lobbyDisplayData.GetSkinIndex()];
        characterIcon.sprite = skinContent.Icon;

        int partySize = lobbyDisplayData.GetPartySize();
        for(int i = 0; i < crewMateIcons.Length; i++)
        {
            // Icon i is visible only when i is below the party size. For example, a party of 2
            // with 4 icons shows two white icons and two clear ones.
            crewMateIcons[i].color = (i < partySize) ? Color.white : Color.clear;
        }
    }

    public void SetLobbyID(ulong _lobbyID)
    {
        lobbyID = _lobbyID;
    }

    public void SetLobbyName(string _name)
    {
        lobbyName = _name;
        // An empty name shows the literal text "Empty" instead.
        if(lobbyName == "")
        {
            lobbyNameText.text = "Empty";
        }
        else
        {
            lobbyNameText.text = lobbyName;
        }
    }

    public void SetCharacter(string _characterIndex)
    {
        int index = -1;
        // int.TryParse sets index to 0 when the parse fails, so bad text stores 0 rather than -1.
        // The same holds for the skin and party size setters.
        int.TryParse(_characterIndex, out index);
        lobbyDisplayData.SetCharacterIndex(index);
    }

    public void SetSkin(string _skinIndex)
    {
        int index = -1;
        int.TryParse(_skinIndex, out index);
        lobbyDisplayData.SetSkinIndex(index);
    }

    public void SetPartySize(string _partySize)
    {
        int partySize = -1;
        int.TryParse(_partySize, out partySize);
        lobbyDisplayData.SetPartySize(partySize);
    }
}
