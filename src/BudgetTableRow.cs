/*
 * Drives one row of the budget table: it shows a building definition's id and cost, lets the user
 * edit the cost, and writes the edited value straight into that shared definition. BudgetTableUI
 * creates the row, sets its colors, then calls Setup. Each edit is clamped to 0–9999, recolors the
 * row when cost differs from defaultCost, and calls back to the owner so the budget is
 * recalculated.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BudgetTableRow : MonoBehaviour
{
    [Header("UI")]
    public TextMeshProUGUI idText;
    public TextMeshProUGUI currentCostText;
    public TMP_InputField costInput;

    [Header("Colors")]
    public Color normalColor = Color.white;
    public Color modifiedColor = Color.blue;

    private BuildingDefinition def;
    private BudgetTableUI owner;

    public void Setup(BuildingDefinition buildingDef, BudgetTableUI tableOwner)
    {
        def = buildingDef;
        owner = tableOwner;

        if (idText != null)
        {
            idText.text = def != null ? def.id : "";
        }

        if (costInput != null)
        {
            costInput.contentType = TMP_InputField.ContentType.IntegerNumber;
            // Clearing listeners first keeps a repeated Setup on the same row from stacking
            // OnCostEdited handlers.
            costInput.onEndEdit.RemoveAllListeners();
            costInput.onEndEdit.AddListener(OnCostEdited);
        }

        RefreshRowUI();
    }

    public void RefreshRowUI()
    {
        if (def == null) return;

        // 强制读取 PlacementManager 中实际的值，而不是缓存
        int clampedCost = Mathf.Clamp(def.cost, 0, 9999);
        // Writes the clamped value back, so a cost of 12000 on the definition becomes 9999 both
        // here and in the shared data.
        def.cost = clampedCost;

        if (currentCostText != null)
            currentCostText.text = clampedCost.ToString();

        if (costInput != null)
            costInput.text = clampedCost.ToString();

        bool isChanged = (def.cost != def.defaultCost);
        ApplyColor(isChanged ? modifiedColor : normalColor);
    }

    private void OnCostEdited(string value)
    {
        if (def == null) return;

        int parsed;
        if (!int.TryParse(value, out parsed))
        {
            // Non-numeric input, such as an empty field, is discarded by redrawing the stored
            // cost.
            RefreshRowUI();
            return;
        }

        parsed = Mathf.Clamp(parsed, 0, 9999);

        // 强制写回 PlacementManager 里的 def
        def.cost = parsed;

        if (currentCostText != null)
            currentCostText.text = def.cost.ToString();

        if (costInput != null)
            costInput.text = def.cost.ToString();

        bool isChanged = (def.cost != def.defaultCost);
        ApplyColor(isChanged ? modifiedColor : normalColor);

        if (owner != null)
            owner.OnAnyBudgetValueChanged();
    }

    private void ApplyColor(Color colorToUse)
    {
        if (currentCostText != null)
            currentCostText.color = colorToUse;

        if (costInput != null && costInput.textComponent != null)
            costInput.textComponent.color = colorToUse;
    }
}
