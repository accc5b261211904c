using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the scenario picked with the scenario buttons; button A opens once something is placed.
/// </summary>
public class ScenarioButtonsController : MonoBehaviour
{
    [Header("Buttons")]
    public Button buttonA;

    private int currentScenario = 1;

    public void SetScenario(int index)
    {
        currentScenario = index;
    }

    public int GetCurrentScenario()
    {
        return currentScenario;
    }

    public void SetScenarioFromLoad(int index)
    {
        currentScenario = index;
    }

    public void NotifyPlacedAnything()
    {
        if (buttonA == null)
        {
            Debug.LogWarning("[ScenarioButtonsController] buttonA is missing.");
            return;
        }

        if (FindObjectsOfType<PlacedBuildingMarker>(true).Length > 0)
            buttonA.interactable = true;
    }
}
