/*
 * At start, writes "v" followed by Telrifen.GetCompiledVersion() into the TMP_Text on this object.
 */
using UnityEngine;
using TMPro;
using Torrolin.Works;

public class VersionNumberController : MonoBehaviour
{
    private TMP_Text text;

    private void Start() {
        this.text = GetComponent<TMP_Text>();
        this.text.text = "v" + Telrifen.GetCompiledVersion();
    }
}
