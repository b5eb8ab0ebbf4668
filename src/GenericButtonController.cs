/*
 * Plays the click sound by calling PlayOneShot on the assigned audioClick field.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using FMODUnity;

public class GenericButtonController : MonoBehaviour
{
    public FMODAudio audioClick;

    public void PlayClickAudio()
    {
        audioClick.PlayOneShot();

    }
}
