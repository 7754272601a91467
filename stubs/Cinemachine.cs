// Stand-in for Unity's Cinemachine package (Unity.Cinemachine): cameras with a priority, and a
// brain that puts its own camera at the pose of the live one, the enabled camera of highest
// priority, once the other behaviours' LateUpdate has posed them. No blends.
using UnityEngine;

namespace Unity.Cinemachine
{
    public class CinemachineCamera : MonoBehaviour
    {
        public int Priority;
    }

    public class CinemachineBrain : MonoBehaviour
    {
        public CinemachineCamera ActiveVirtualCamera { get; private set; }

        // Added after the scene's other behaviours, so this runs after their LateUpdate.
        private void LateUpdate()
        {
            ActiveVirtualCamera = null;
            foreach (var c in FindObjectsByType<CinemachineCamera>(FindObjectsSortMode.None))
                if (c.enabled && (ActiveVirtualCamera == null || c.Priority > ActiveVirtualCamera.Priority))
                    ActiveVirtualCamera = c;
            if (ActiveVirtualCamera != null)
                transform.SetPositionAndRotation(ActiveVirtualCamera.transform.position, ActiveVirtualCamera.transform.rotation);
        }
    }
}
