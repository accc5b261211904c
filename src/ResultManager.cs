/*
 * Scores the current layout on five indicators. It finds every PlacedBuildingMarker, including
 * inactive ones, and looks up each marker's definition through PlacementManager. It then averages
 * each stat weighted by cell count. The averages are scaled down when fewer cells than
 * coverageThreshold are covered, clamped to -2..2, and written to sliders, optional labels, a
 * summary text and a covered-cells counter. It recomputes on Start, on each enable, and whenever
 * UpdateResult is called from outside.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ResultManager : MonoBehaviour
{
    [Header("References")]
    public PlacementManager placementManager;
    public TMP_Text resultText;

    [Header("Bars")]
    public Slider foodBar;
    public Slider climateBar;
    public Slider economyBar;
    public Slider biodiversityBar;
    public Slider livabilityBar;

    [Header("Optional Value Labels")]
    public TMP_Text foodValueText;
    public TMP_Text climateValueText;
    public TMP_Text economyValueText;
    public TMP_Text biodiversityValueText;
    public TMP_Text livabilityValueText;

    [Header("Coverage Rule")]
    public int coverageThreshold = 500;
    /// <summary>
    /// Used only as the denominator shown in coverageText, not in scoring.
    /// </summary>
    public int totalGridCount = 1664;

    [Header("Coverage Display")]
    public TMP_Text coverageText;

    private void Start()
    {
        UpdateResult();
    }

    private void OnEnable()
    {
        // On first activation OnEnable runs before Start, so the result is computed twice; later
        // enables refresh it.
        UpdateResult();
    }

    public void UpdateResult()
    {
        if (placementManager == null)
        {
            Debug.LogError("[ResultManager] Missing placementManager");
            return;
        }

        int totalCellCount = 0;

        int totalFood = 0;
        int totalClimate = 0;
        int totalEconomy = 0;
        int totalBiodiversity = 0;
        int totalLivability = 0;

        // Passing true includes markers on inactive objects.
        PlacedBuildingMarker[] markers = FindObjectsOfType<PlacedBuildingMarker>(true);

        foreach (PlacedBuildingMarker marker in markers)
        {
            if (marker == null) continue;
            // Markers without an id, or whose id has no definition, add nothing to totals or cell
            // count.
            if (string.IsNullOrEmpty(marker.buildingId)) continue;

            BuildingDefinition def = placementManager.FindDefById(marker.buildingId);
            if (def == null) continue;

            BuildingStats stats = def.stats;

            // A cellCount of zero or less is counted as one cell, so every found building weighs
            // in.
            int cellCount = Mathf.Max(1, def.cellCount);
            totalCellCount += cellCount;

            totalFood += stats.foodProduction * cellCount;
            totalClimate += stats.climateAction * cellCount;
            totalEconomy += stats.economicDevelopment * cellCount;
            totalBiodiversity += stats.biodiversity * cellCount;
            totalLivability += stats.livability * cellCount;
        }

        float finalFood = 0f;
        float finalClimate = 0f;
        float finalEconomy = 0f;
        float finalBiodiversity = 0f;
        float finalLivability = 0f;

        // With no counted buildings all scores stay 0 and the division is skipped.
        if (totalCellCount > 0)
        {
            // Weighted mean, e.g. a 4-cell building with food 2 and a 1-cell building with food -1
            // give (8 - 1) / 5 = 1.4.
            finalFood = (float)totalFood / totalCellCount;
            finalClimate = (float)totalClimate / totalCellCount;
            finalEconomy = (float)totalEconomy / totalCellCount;
            finalBiodiversity = (float)totalBiodiversity / totalCellCount;
            finalLivability = (float)totalLivability / totalCellCount;
        }

        // Coverage rule
        float coverageMultiplier = 1f;
        if (coverageThreshold > 0 && totalCellCount < coverageThreshold)
        {
            // Example: 250 cells with threshold 500 give 0.5, turning 1.4 into 0.7; at 500 or more
            // the multiplier stays 1.
            coverageMultiplier = (float)totalCellCount / coverageThreshold;
        }

        finalFood *= coverageMultiplier;
        finalClimate *= coverageMultiplier;
        finalEconomy *= coverageMultiplier;
        finalBiodiversity *= coverageMultiplier;
        finalLivability *= coverageMultiplier;

        // Matches the -2..2 range UpdateBar sets on every slider.
        finalFood = Mathf.Clamp(finalFood, -2f, 2f);
        finalClimate = Mathf.Clamp(finalClimate, -2f, 2f);
        finalEconomy = Mathf.Clamp(finalEconomy, -2f, 2f);
        finalBiodiversity = Mathf.Clamp(finalBiodiversity, -2f, 2f);
        finalLivability = Mathf.Clamp(finalLivability, -2f, 2f);

        UpdateBar(foodBar, finalFood);
        UpdateBar(climateBar, finalClimate);
        UpdateBar(economyBar, finalEconomy);
        UpdateBar(biodiversityBar, finalBiodiversity);
        UpdateBar(livabilityBar, finalLivability);

        UpdateValueText(foodValueText, finalFood);
        UpdateValueText(climateValueText, finalClimate);
        UpdateValueText(economyValueText, finalEconomy);
        UpdateValueText(biodiversityValueText, finalBiodiversity);
        UpdateValueText(livabilityValueText, finalLivability);

        // 결과 텍스트
        if (resultText != null)
        {
            resultText.color = Color.black;
            resultText.text =
                $"Food Production: {finalFood:F2}\n" +
                $"Climate Action: {finalClimate:F2}\n" +
                $"Economic Development: {finalEconomy:F2}\n" +
                $"Biodiversity: {finalBiodiversity:F2}\n" +
                $"Livability: {finalLivability:F2}";
        }

        // 그리드 개수 텍스트
        if (coverageText != null)
        {
            coverageText.text = $"{totalCellCount} / {totalGridCount}";
        }
    }

    private void UpdateBar(Slider bar, float value)
    {
        if (bar == null) return;

        // Range is reset on each call, so a slider set differently in the Inspector still spans
        // -2..2.
        bar.minValue = -2f;
        bar.maxValue = 2f;
        bar.value = value;
    }

    private void UpdateValueText(TMP_Text text, float value)
    {
        if (text == null) return;

        // Two decimal places, the same format as the summary text.
        text.text = value.ToString("F2");
    }
}
