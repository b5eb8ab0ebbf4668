/*
 * One title/value row in the game results stat list; callers set both texts and use the GameObject
 * to place it.
 */
using TMPro;
using UnityEngine;

public class GameResultStatEntryController : MonoBehaviour
{
    #region References

    [Header("References")]
    [SerializeField] private TMP_Text titleText;
    [SerializeField] private TMP_Text valueText;

    #endregion

    public GameObject GetGameObject() { return gameObject; }
    public void SetTitleText(string _text) { titleText.text = _text; }
    public void SetValueText(string _text) { valueText.text = _text; }
}
