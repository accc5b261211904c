/*
 * Shows the cost of one building definition, picked by index, when the Button on this GameObject
 * is clicked. ClearCost resets the label.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ShowCostFromPM : MonoBehaviour
{
    [Header("Where to read building data")]
    public PlacementManager placementManager; // 你的 PlacementManager

    public int buildingIndex = 0;             // 先用 index（最简单、最稳）

    [Header("UI")]
    public TMP_Text costText;                // 显示 Cost 的 Text

    void Awake()
    {
        // 自动绑定按钮事件（只绑定一次）
        var btn = GetComponent<Button>();
        if (btn != null)
            btn.onClick.AddListener(OnClick);
    }

    void OnClick()
    {
        if (placementManager == null || costText == null) return;

        // 读 buildings[index].cost
        var defs = placementManager.buildings;
        if (defs == null || defs.Length == 0) return;

        // Out-of-range indices are clamped and stored back, e.g. 7 with three buildings becomes 2.
        buildingIndex = Mathf.Clamp(buildingIndex, 0, defs.Length - 1);

        int cost = defs[buildingIndex].cost;
        // The output reads like "Cost: $250": the first $ marks interpolation, and the second is a
        // literal dollar sign.
        costText.text = $"Cost: ${cost}";
    }

    public void ClearCost()
    {
        if (costText != null) costText.text = "Cost:";
    }
}
