/*
 * Serializable per-building data. The current cost and stats are edited at runtime, while
 * defaultCost and defaultStats are the values that resets restore and that change highlighting
 * compares against.
 */
using System;
using UnityEngine;

[Serializable]
public class BuildingDefinition
{
    [Header("Basic")]
    public string id;
    public GameObject prefab;

    [Header("Budget")]
    public int cost = 0;

    public int defaultCost = 0;

    [Header("Per Cell Stats (-2 to 2)")]
    public BuildingStats stats;

    [Header("Default Stats")]
    public BuildingStats defaultStats;

    [Header("Placement")]
    public int cellCount = 1;
}
