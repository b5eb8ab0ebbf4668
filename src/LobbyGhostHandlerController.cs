/*
 * Every six seconds it asks the API handler module to display public lobbies. It also owns the
 * fixed list of lobby ghosts, which callers fetch by index and hide beyond the number of available
 * lobbies.
 */
using Torrolin.Works;
using UnityEngine;

public class LobbyGhostHandlerController : MonoBehaviour {
    private const float GHOST_REFRESH_TIME = 6f;
    [SerializeField] private float ghostRefreshTime;

    [Header("References")]
    [SerializeField] private System.Collections.Generic.List<LobbyGhostController> lobbyGhosts = new System.Collections.Generic.List<LobbyGhostController>();

    private SRBTAPIHandlerModuleBase srbtAPIHandler;

    #region MonoBehaviour
    private void Start() {
        srbtAPIHandler = Singleton<APIManager>.Instance.GetAPIHandlerModule().GetComponent<SRBTAPIHandlerModuleBase>();
    }
    private void Update() {
        // The countdown starts from the serialized ghostRefreshTime, so 0 requests lobbies on the
        // first frame; with no handler the timer counts down to 0 and then waits.
        if (srbtAPIHandler != null && ghostRefreshTime <= 0f) {
            srbtAPIHandler.CallDisplayPublicLobbies();
            ghostRefreshTime = GHOST_REFRESH_TIME;
        } else if (ghostRefreshTime > 0f) {
            ghostRefreshTime -= Time.deltaTime;
        }
    }
    #endregion

    #region Ghost Control
    public void DeactivateAllLobbyGhosts() {
        for (int i = 0; i < lobbyGhosts.Count; i++) {
            lobbyGhosts[i].gameObject.SetActive(false);
        }
    }
    public void DeactivateLobbyGhosts(int _availableLobbies) {
        // With five ghosts and 3 lobbies, ghosts 3 and 4 are hidden; ghosts below the count are
        // left as they are.
        if (_availableLobbies < lobbyGhosts.Count) {
            for (int i = _availableLobbies; i < lobbyGhosts.Count; i++) {
                lobbyGhosts[i].gameObject.SetActive(false);
            }
        }
    }

    public LobbyGhostController GetLobbyGhostController(int _index) {
        return lobbyGhosts[_index];
    }
    public int GetLobbyGhostMax() {
        return lobbyGhosts.Count;
    }
    #endregion
}
