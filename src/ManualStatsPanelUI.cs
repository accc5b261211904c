/*
 * Resets every building definition's stats to its defaultStats, then redraws each listed stat
 * item. It asks ResultManager to update the results once, and logs a warning when ResultManager is
 * absent.
 */
using UnityEngine;
using TMPro;

public class ManualStatsPanelUI : MonoBehaviour
{
    public PlacementManager placementManager;
    public ResultManager resultManager;
    public ManualStatItemUI[] statItems;

    public void ResetAllStats()
    {
        if (placementManager == null || placementManager.buildings == null)
            return;

        for (int i = 0; i < placementManager.buildings.Length; i++)
        {
            BuildingDefinition def = placementManager.buildings[i];
            if (def == null) continue;

            def.stats = def.defaultStats;
        }

        // Items refresh only after all definitions are reset, so each one reads and colors against
        // the restored values.
        if (statItems != null)
        {
            for (int i = 0; i < statItems.Length; i++)
            {
                if (statItems[i] != null)
                    statItems[i].RefreshUI();
            }
        }

        if (resultManager != null)
        {
            resultManager.UpdateResult();
        }
        else
        {
            Debug.LogWarning("[ManualStatsPanelUI] resultManager is missing.");
        }
    }
}
