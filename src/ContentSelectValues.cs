/*
 * Serializable value pairing a content category with an index into it, plus a character index that
 * defaults to -1 when none is given.
 */
using UnityEngine;

[System.Serializable]
public struct ContentSelectValues
{
    public ContentCategoryType Category;
    public int ContentIndex;
    public int CharacterIndexForSkin;

    public ContentSelectValues(ContentCategoryType _category, int _index, int _characterIndexForSkin = -1)
    {
        Category = _category;
        ContentIndex = _index;
        CharacterIndexForSkin = _characterIndexForSkin;
    }
}
