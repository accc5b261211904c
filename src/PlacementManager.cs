/*
 * Places buildings on a left mouse press seen in Update. A ray from the plan camera is cast
 * against the plot layer, and the hit is snapped to the grid and checked with PlotArea.IsAllowed.
 * The cell must also be free in occupiedCells. The selected prefab is then instantiated at the
 * cell centre, tagged with a PlacedBuildingMarker, and the budget, results and scenario buttons
 * are refreshed. occupiedCells lives only here: FixPlacedObjectAfterLoad adds to it for placed and
 * loaded objects, and ResetAll empties it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the building definitions and places the selected one with a left click on the plot, at the
/// centre of a free grid cell.
/// </summary>
public class PlacementManager : MonoBehaviour
{
    [Header("Buildings")]
    public BuildingDefinition[] buildings;

    [Header("References")]
    public Camera planCamera;
    public PlotArea plotArea;
    public BudgetManager budgetManager;
    public ResultManager resultManager;
    public ScenarioButtonsController scenarioButtonsController;

    /// <summary>
    /// -1 means nothing is selected yet, and Update places nothing until SelectBuilding runs.
    /// </summary>
    private int selectedIndex = -1;
    private bool planActive = true;
    private readonly HashSet<Vector2Int> occupiedCells = new HashSet<Vector2Int>();

    public BuildingDefinition FindDefById(string id)
    {
        if (buildings == null) return null;

        foreach (BuildingDefinition def in buildings)
        {
            if (def != null && def.id == id) return def;
        }
        return null;
    }

    public void SelectBuilding(int index)
    {
        if (buildings == null || buildings.Length == 0) return;
        // Out-of-range indices are clamped rather than refused: 5 with three buildings selects 2,
        // and -1 selects 0.
        selectedIndex = Mathf.Clamp(index, 0, buildings.Length - 1);
    }

    public void SetPlanActive(bool active)
    {
        planActive = active;
    }

    void Update()
    {
        if (!planActive || !Input.GetMouseButtonDown(0)) return;

        if (planCamera == null || plotArea == null)
        {
            Debug.LogWarning("[PlacementManager] planCamera or plotArea is missing.");
            return;
        }

        if (selectedIndex < 0 || buildings[selectedIndex] == null || buildings[selectedIndex].prefab == null) return;
        BuildingDefinition def = buildings[selectedIndex];

        Ray ray = planCamera.ScreenPointToRay(Input.mousePosition);
        if (!Physics.Raycast(ray, out RaycastHit hit, Mathf.Infinity, plotArea.plotLayerMask)) return;

        Vector3 snapped = plotArea.SnapWorld(hit.point);
        if (!plotArea.IsAllowed(snapped)) return;

        Vector2Int key = plotArea.WorldToCellKey(snapped);
        // A second click on a taken cell does nothing, since the key comes from the snapped point.
        if (occupiedCells.Contains(key)) return;

        // The object sits at the cell centre at the height of the hit, keeping the prefab's own
        // rotation.
        GameObject go = Instantiate(def.prefab, plotArea.CellCenterWorld(key, hit.point.y), def.prefab.transform.rotation);
        FixPlacedObjectAfterLoad(go, def.id);

        // The same refresh SaveLoadManager runs after a load.
        if (budgetManager != null)
            budgetManager.RecalculateFromPlacedBuildings(this);
        if (resultManager != null)
            resultManager.UpdateResult();
        if (scenarioButtonsController != null)
            scenarioButtonsController.NotifyPlacedAnything();
    }

    /// <summary>
    /// Serves both fresh placements and loaded objects. A marker is added only if the object lacks
    /// one. Cost and stats are copied from the definition at this moment, and the object's cell is
    /// marked taken.
    /// </summary>
    public void FixPlacedObjectAfterLoad(GameObject go, string id)
    {
        BuildingDefinition def = FindDefById(id);

        PlacedBuildingMarker marker = go.GetComponent<PlacedBuildingMarker>();
        if (marker == null)
            marker = go.AddComponent<PlacedBuildingMarker>();

        marker.buildingId = id;
        if (def != null)
        {
            marker.placedCost = def.cost;
            marker.placedStats = def.stats;
        }

        // Without a plot the cell is not recorded, so that cell could be built on again.
        if (plotArea != null)
            occupiedCells.Add(plotArea.WorldToCellKey(go.transform.position));
    }

    public void ResetAll()
    {
        foreach (PlacedBuildingMarker marker in FindObjectsOfType<PlacedBuildingMarker>(true))
        {
            Destroy(marker.gameObject);
        }

        // Frees every cell so the whole grid can be built on again.
        occupiedCells.Clear();
    }
}
