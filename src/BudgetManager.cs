/*
 * Tracks a total budget and the spending on placed buildings, and shows the difference in
 * remainingText after every change. Spending is never adjusted by steps;
 * RecalculateFromPlacedBuildings rebuilds it from zero. It does so by finding every
 * PlacedBuildingMarker, inactive ones included, and adding its definition's current cost.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// Holds the total budget and the spending on placed buildings, and shows what remains.
/// </summary>
public class BudgetManager : MonoBehaviour
{
    [Header("Budget")]
    public int totalBudget = 10000;
    public int defaultTotalBudget = 10000;

    [Header("UI")]
    public TMP_Text remainingText;

    private int spending;

    private void Start()
    {
        RefreshUI();
    }

    public void SetTotalBudget(int value)
    {
        totalBudget = value;
        RefreshUI();
    }

    public void ResetBudget()
    {
        totalBudget = defaultTotalBudget;
        spending = 0;
        RefreshUI();
    }

    public void RecalculateFromPlacedBuildings(PlacementManager placementManager)
    {
        // Starting from zero lets repeated calls replace the figure instead of adding to it.
        spending = 0;

        if (placementManager == null)
        {
            Debug.LogWarning("[BudgetManager] placementManager is missing.");
            RefreshUI();
            return;
        }

        // Each building costs what its definition costs now, so cost edits reprice placed buildings.
        PlacedBuildingMarker[] markers = FindObjectsOfType<PlacedBuildingMarker>(true);
        foreach (PlacedBuildingMarker marker in markers)
        {
            // Markers whose id matches no definition add nothing to spending.
            if (marker == null || string.IsNullOrEmpty(marker.buildingId)) continue;

            BuildingDefinition def = placementManager.FindDefById(marker.buildingId);
            if (def != null)
                spending += def.cost;
        }

        RefreshUI();
    }

    public int GetRemaining()
    {
        // With a total of 1000 and a House (100) and a Farm (250) placed, this gives 650. It goes
        // negative when spending passes the total.
        return totalBudget - spending;
    }

    private void RefreshUI()
    {
        if (remainingText != null)
            remainingText.text = $"Remaining: ${GetRemaining()}";
    }
}
