using UnityEngine;
using UnityEngine.EventSystems;

namespace LowPolyCharacterCollection3
{
    /// <summary>
    /// Makes sure the scene has an EventSystem so the character picker's UI
    /// input works.
    ///
    /// This is needed because LowPolyCharacterCollection3's PlayerControl.SetMenu()
    /// disables the chassis's PlayerInput — and Unity UI's InputSystemUIInputModule
    /// gets disabled along with it (both live on the chassis). With that module off
    /// and no other EventSystem in the scene once we add App.unity, the picker's
    /// "> Bot_1" buttons would silently go dead.
    /// </summary>
    [DisallowMultipleComponent]
    public class EventSystemEnsurer : MonoBehaviour
    {
        private void Awake()
        {
            // FindObjectOfType only sees active objects, so an inactive EventSystem does not count
            // and a second one is created.
            if (FindObjectOfType<EventSystem>() == null)
            {
                GameObject es = new GameObject("EventSystem");
                es.AddComponent<EventSystem>();
                // Uses the Input System's UI module rather than the legacy StandaloneInputModule.
                es.AddComponent<UnityEngine.InputSystem.UI.InputSystemUIInputModule>();
                Debug.Log("[EventSystemEnsurer] No EventSystem found — created one with InputSystemUIInputModule.");
            }
        }
    }
}
