/*
 * Invokes SendEvent with the current text of the attached TextMeshPro input field each time Send
 * is called.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Code.Helpers {
[RequireComponent(typeof(TMP_InputField))]
internal class IFSendContent : MonoBehaviour {

    public UnityEvent<string> SendEvent = new UnityEvent<string>();

    public void Send() {
        SendEvent.Invoke(GetComponent<TMP_InputField>().text);
    }
}
}
