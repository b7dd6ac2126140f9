/*
 * At start, writes "Version " plus the application version into the attached TextMeshPro label.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class VersionText : MonoBehaviour
{
    void Start()
    {
        GetComponent<TextMeshProUGUI>().text = "Version " + Application.version;
    }
}
