using System.Collections;
using UnityEngine;
using UnityEngine.XR.Management;

/// <summary>
/// Starts XR through XR management when the player switches to VR.
/// </summary>
public class XRRuntimeController : MonoBehaviour
{
    public IEnumerator StartXR()
    {
        XRManagerSettings manager = XRGeneralSettings.Instance.Manager;
        if (manager.isInitializationComplete) yield break;

        yield return manager.InitializeLoader();

        if (manager.activeLoader == null)
        {
            Debug.LogError("[XRRuntimeController] No XR loader became active.");
            yield break;
        }

        manager.StartSubsystems();
    }
}
