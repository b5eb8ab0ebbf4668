/*
 * Shows the text only in non-editor builds with the debug flag on. After one second it rechecks
 * every eight seconds, so flag changes show up late.
 */
using Steamworks;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Mirror;
using Torrolin.Works;

public class DebugWatermarkTextController : MonoBehaviour
{
    TMP_Text text = null;

    void Start()
    {
        text = GetComponent<TMP_Text>();

        StartCoroutine(CheckIfDebugVersion());
    }

    IEnumerator CheckIfDebugVersion()
    {
        yield return CoolFunctions.GetWait(1f);

        while (true)
        {
            text.enabled = ConfigManager.Instance.GetDebug() && !Application.isEditor;
            yield return CoolFunctions.GetWait(8f);
        }
    }
}
