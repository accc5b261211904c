using System;

/// <summary>
/// Per-cell scores of a building, each -2..2. A struct, so assigning defaultStats to stats copies the
/// values instead of sharing them.
/// </summary>
[Serializable]
public struct BuildingStats
{
    public int foodProduction;
    public int climateAction;
    public int economicDevelopment;
    public int biodiversity;
    public int livability;
}
