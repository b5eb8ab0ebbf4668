/*
 * Shows a set of prompts on a UI canvas. On Start it registers with PromptManager, which can then
 * call Display to swap the shown prompts. Each frame Update hides the whole group unless no popup
 * is open, the game is not over, no room is connecting, and UI display is on.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(CanvasGroup))]
public class PromptHandlerController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private RectTransform content;

    [Header("Prefabs")]
    [SerializeField] private GameObject promptPrefab;

    private CanvasGroup canvasGroup;

    private List<PromptController> promptControllers = new List<PromptController>();

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    private void Start()
    {
        Singleton<PromptManager>.Instance.ConnectHandler(this);
    }

    private void Update()
    {
        // Alpha is reset to hidden every frame and restored only when all checks pass, so any
        // blocking condition hides prompts for that frame.
        canvasGroup.alpha = 0f;

        bool _block = false;

        // GameManager may be absent, so it is null-checked; the other managers are used directly.
        if (GameManager.Instance != null && GameManager.Instance.GetGameOver())
        {
            _block = true;
        } 
        
        else if (Singleton<MainManager>.Instance.GetGameRoomStateIsConnecting())
        {
            _block = true;
        } 
        
        else if (!Singleton<OptionsManager>.Instance.GetDisplayUI())
        {
            _block = true;
        }

        if (Singleton<Torrolin.Works.PopupManager>.Instance.GetCurrentPopup() == null && _block == false)
        {
            canvasGroup.alpha = 1f;
        }
    }

    // Display prompts on screen : null prompts would clear the screen
    public void Display(Prompt[] _prompts)
    {
        // cleaning first
        if (promptControllers.Count > 0)
        {
            foreach (PromptController _controller in promptControllers)
            {
                Destroy(_controller.gameObject);
            }
            // A fresh list drops references to the destroyed controllers.
            promptControllers = new List<PromptController>();
        }

        if (_prompts != null)
        {
            foreach (Prompt _prompt in _prompts)
            {
                // Each prompt gets its own prefab instance under content, in array order.
                PromptController _controller = Instantiate(promptPrefab, content).GetComponent<PromptController>();
                _controller.Setup(_prompt);
                promptControllers.Add(_controller);
            }
        }
    }
}
