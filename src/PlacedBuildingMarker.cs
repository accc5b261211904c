/*
 * Holds the id, cost and stats recorded for one placed building.
 */
using UnityEngine;

public class PlacedBuildingMarker : MonoBehaviour
{
    public string buildingId;
    public int placedCost;
    public BuildingStats placedStats;
}
