/*
 * Holds one serialized localization term, translates it on request, and treats the term as valid
 * only when it is not empty.
 */
using UnityEngine;
using I2.Loc;

[System.Serializable]
public class Dialogue
{
    [Header("Dialogue")]
    [SerializeField] private string term = "";

    public string GetContent()
    {
        return LocalizationManager.GetTranslation(term);
    }

    public bool IsTermValid()
    {
        if (term != "")
            return true;

        return false;
    }

    public string GetTerm()
    {
        return term;
    }
}
