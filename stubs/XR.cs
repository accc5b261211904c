// Stand-in for XR management (UnityEngine.XR.Management) with a stand-in device: InitializeLoader
// finishes after a frame with a loader set, and StartSubsystems logs that XR runs.
using System.Collections;

namespace UnityEngine.XR.Management
{
    public class XRLoader : Object { }

    public class XRManagerSettings
    {
        public XRLoader activeLoader { get; private set; }
        public bool isInitializationComplete { get; private set; }

        public IEnumerator InitializeLoader()
        {
            yield return null;
            activeLoader = new XRLoader { name = "Stand-in XR device" };
            isInitializationComplete = true;
        }

        public void StartSubsystems() => Debug.Log("XR running on " + activeLoader.name);
    }

    public class XRGeneralSettings
    {
        public static XRGeneralSettings Instance { get; } = new XRGeneralSettings();
        public XRManagerSettings Manager = new XRManagerSettings();
    }
}
