/*
 * Holds the scene's cursor controllers, the main camera and the list of cursor sprites, and hands
 * each out by index or getter.
 */
using System.Collections.Generic;
using UnityEngine;

public class CursorManager : Singleton<CursorManager>
{
    [Header("References")]
    [SerializeField] CursorController[] cursors = new CursorController[4];
    [SerializeField] Camera mainCamera;
    [Header("Cursor Sprites")]
    [SerializeField] private List<Sprite> allCursorSprites = new List<Sprite>();
    
    void Start()
    {
        // Gives each cursor its own array slot as its local index; every slot must be assigned, or
        // this loop throws.
        for (int _i = 0; _i < cursors.Length; _i++)
        {
            cursors[_i].SetLocalIndex(_i);
        }
    }

    void Update()
    {
        
    }

    /// <summary>
    /// _localIndex must lie within the array (four slots by default), or the lookup throws.
    /// </summary>
    public CursorController GetCursor(int _localIndex)
    {
        return cursors[_localIndex];
    }

    public Camera GetCamera()
    {
        return mainCamera;
    }

    public Sprite GetCursorSprite(int _index)
    {
        return allCursorSprites[_index];
    }

    public int GetCursorSpriteCount()
    {
        return allCursorSprites.Count;
    }

    public void SetCamera(Camera _cam)
    {
        mainCamera = _cam;
    }
}
