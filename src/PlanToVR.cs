/*
 * Switches the scene from the planning view to the VR view in one coroutine. It turns off
 * placement planning, hides the planner camera and canvas, and waits for the XR runtime to start.
 * It then moves the VR rig to its start pose, activates it with its camera and canvas, and
 * releases the cursor. The rig pose captured in Awake is the fallback when no start point is set.
 */
using System.Collections;
using UnityEngine;

public class PlanToVR : MonoBehaviour
{
    [Header("Planner")]
    public Camera plannerCamera;
    public Canvas plannerCanvas;
    public PlacementManager placementManager;

    [Header("VR")]
    public GameObject vrRoot;
    public Camera vrCamera;
    public Canvas vrCanvas;
    public Transform vrStartPoint;

    [Header("XR Runtime")]
    public XRRuntimeController xrRuntimeController;

    /// <summary>
    /// Pose of vrRoot as placed in the scene, captured before it is hidden and used when
    /// vrStartPoint is unassigned.
    /// </summary>
    private Vector3 vrRootStartPos;
    private Quaternion vrRootStartRot;
    /// <summary>
    /// Set for the whole coroutine so repeated EnterVR calls during a switch start no second
    /// routine.
    /// </summary>
    private bool isSwitching;

    private void Awake()
    {
        if (vrRoot != null)
        {
            vrRootStartPos = vrRoot.transform.position;
            vrRootStartRot = vrRoot.transform.rotation;
            // The rig stays off during planning until EnterVRRoutine enables it.
            vrRoot.SetActive(false);
        }
    }

    public void EnterVR()
    {
        if (isSwitching) return;
        StartCoroutine(EnterVRRoutine());
    }

    private IEnumerator EnterVRRoutine()
    {
        isSwitching = true;

        // 1) 기획 종료
        if (placementManager != null)
        {
            placementManager.planCamera = plannerCamera;
            placementManager.SetPlanActive(false);
        }

        // 2) 기획 카메라/캔버스 비활성화
        if (plannerCamera != null)
            plannerCamera.gameObject.SetActive(false);

        if (plannerCanvas != null)
            plannerCanvas.gameObject.SetActive(false);

        // 3) XR 시작
        if (xrRuntimeController != null)
        {
            // The rig is positioned and enabled only after this yield resumes.
            yield return xrRuntimeController.StartXR();
        }

        // 4) VR 루트 위치 초기화 후 VR 활성화
        if (vrRoot != null)
        {
            if (vrStartPoint != null)
            {
                vrRoot.transform.position = vrStartPoint.position;
                vrRoot.transform.rotation = vrStartPoint.rotation;
            }
            else
            {
                vrRoot.transform.position = vrRootStartPos;
                vrRoot.transform.rotation = vrRootStartRot;
            }

            vrRoot.SetActive(true);
        }

        // 5) VR 카메라/캔버스 활성화
        if (vrCamera != null)
            vrCamera.gameObject.SetActive(true);

        if (vrCanvas != null)
            vrCanvas.gameObject.SetActive(true);

        // 6) 포인터 정리
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        // Zeroes all input axes so input held during the switch does not carry into the VR view.
        Input.ResetInputAxes();

        isSwitching = false;
    }
}
