/*
 * Gives the sprite renderer a private copy of its material so the "_Sanity" shader value can be
 * set per object, starting at 0. On destroy, it sets "_Sanity" back to 0 on every material in the
 * trippyBackgrounds list.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrippyBackgroundController : MonoBehaviour
{
    [Header("Properties")]
    [SerializeField] private List<Material> trippyBackgrounds;

    private Renderer sr;
    private Material mat;

    private void Awake() {
        this.sr = GetComponent<SpriteRenderer>();
        // The copy is assigned back to the renderer, so SetInsanity changes only this object's
        // material, not the shared one.
        this.mat = Instantiate(this.sr.material);
        this.sr.material = this.mat;
        SetInsanity(0f);
    }

    private void Start() {
        
    }

    private void Update() {
        
    }

    public void SetInsanity(float _sanity) {
        this.mat.SetFloat("_Sanity", _sanity);
    }

    /// <summary>
    /// Touches every listed material whether or not SetInsanity changed it; an empty list does
    /// nothing.
    /// </summary>
    private void ResetInsanities() {
        foreach (Material trippyBackground in this.trippyBackgrounds)
            trippyBackground.SetFloat("_Sanity", 0);
    }

    //Material is an asset type so it saves its last value
    private void OnDestroy() {
        this.ResetInsanities();
    }
}
