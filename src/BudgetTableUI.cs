/*
 * Builds and maintains the budget editing table: one row per non-null building definition from
 * PlacementManager, plus a total budget field backed by BudgetManager. Row edits and total edits
 * both end in BudgetManager.RecalculateFromPlacedBuildings, so placed buildings are re-costed
 * against the new values. Enabling the component optionally rebuilds the rows, then reloads the
 * total and every row from the shared data. ResetToDefault restores each definition's defaultCost
 * and the budget, then refreshes and recalculates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BudgetTableUI : MonoBehaviour
{
    [Header("References")]
    public PlacementManager placementManager;
    public BudgetManager budgetManager;

    [Header("Top UI")]
    public TMP_InputField totalBudgetInput;

    [Header("Table UI")]
    public Transform contentRoot;       // Scroll View 里的 Content
    public BudgetTableRow rowPrefab;    // 一行预制体

    [Header("Colors")]
    public Color normalColor = Color.white;
    public Color modifiedColor = Color.blue;

    [Header("Options")]
    public bool rebuildOnEnable = true;

    /// <summary>
    /// Rows this table instantiated; ClearTable destroys exactly these and nothing else under
    /// contentRoot.
    /// </summary>
    private readonly List<BudgetTableRow> spawnedRows = new List<BudgetTableRow>();

    private void OnEnable()
    {
        if (rebuildOnEnable)
        {
            RebuildTable();
        }

        // Runs even without a rebuild, so the top field and the rows reflect the current data each
        // time the panel is shown.
        RefreshTopFields();
        RefreshAllRowUI();
    }

    public void RebuildTable()
    {
        // Old rows are destroyed before anything is validated, so a missing PlacementManager or an
        // empty building list leaves an empty table.
        ClearTable();

        if (placementManager == null)
        {
            Debug.LogWarning("BudgetTableUI: placementManager is missing.");
            return;
        }

        if (placementManager.buildings == null || placementManager.buildings.Length == 0)
        {
            Debug.LogWarning("BudgetTableUI: no buildings found.");
            return;
        }

        for (int i = 0; i < placementManager.buildings.Length; i++)
        {
            BuildingDefinition def = placementManager.buildings[i];
            if (def == null) continue;

            BudgetTableRow row = Instantiate(rowPrefab, contentRoot);
            // Colors are copied before Setup because Setup ends in RefreshRowUI, which already
            // paints with them.
            row.normalColor = normalColor;
            row.modifiedColor = modifiedColor;
            row.Setup(def, this);
            spawnedRows.Add(row);
        }
    }

    public void ClearTable()
    {
        for (int i = 0; i < spawnedRows.Count; i++)
        {
            if (spawnedRows[i] != null)
            {
                Destroy(spawnedRows[i].gameObject);
            }
        }

        spawnedRows.Clear();
    }

    public void RefreshTopFields()
    {
        if (budgetManager == null || totalBudgetInput == null) return;

        totalBudgetInput.contentType = TMP_InputField.ContentType.IntegerNumber;
        // Listeners are replaced rather than added, since RefreshTopFields runs on every enable,
        // on invalid input and on reset.
        totalBudgetInput.onEndEdit.RemoveAllListeners();
        totalBudgetInput.onEndEdit.AddListener(OnTotalBudgetEdited);

        // The total is clamped to 0–99999 and written back, e.g. a stored -50 becomes 0.
        int clampedTotalBudget = Mathf.Clamp(budgetManager.totalBudget, 0, 99999);
        budgetManager.totalBudget = clampedTotalBudget;

        totalBudgetInput.text = clampedTotalBudget.ToString();

        bool isChanged = (budgetManager.totalBudget != budgetManager.defaultTotalBudget);
        ApplyTopInputColor(isChanged ? modifiedColor : normalColor);
    }


    public void RefreshAllRowUI()
    {
        for (int i = 0; i < spawnedRows.Count; i++)
        {
            if (spawnedRows[i] != null)
                spawnedRows[i].RefreshRowUI();
        }
    }

    private void OnTotalBudgetEdited(string value)
    {
        if (budgetManager == null) return;

        int parsed;
        if (!int.TryParse(value, out parsed))
        {
            RefreshTopFields();
            return;
        }

        parsed = Mathf.Clamp(parsed, 0, 99999);
        budgetManager.SetTotalBudget(parsed);
        // The field shows budgetManager.totalBudget after SetTotalBudget, not the parsed number,
        // so whatever SetTotalBudget stores is what the user sees.
        totalBudgetInput.text = budgetManager.totalBudget.ToString();

        bool isChanged = (budgetManager.totalBudget != budgetManager.defaultTotalBudget);
        ApplyTopInputColor(isChanged ? modifiedColor : normalColor);

        budgetManager.RecalculateFromPlacedBuildings(placementManager);
    }

    public void OnAnyBudgetValueChanged()
    {
        if (budgetManager != null)
            budgetManager.RecalculateFromPlacedBuildings(placementManager);
    }

    public void ResetToDefault()
    {
        if (placementManager == null || budgetManager == null) return;

        // 把每个 def.cost 重置到 defaultCost
        for (int i = 0; i < placementManager.buildings.Length; i++)
        {
            BuildingDefinition def = placementManager.buildings[i];
            if (def != null)
            {
                // Default costs are clamped too, so a defaultCost outside 0–9999 cannot put an
                // out-of-range cost back in.
                def.cost = Mathf.Clamp(def.defaultCost, 0, 9999);
            }
        }

        // 预算上限也重置
        budgetManager.ResetBudget();

        // Rows are refreshed after the costs are reset. Recalculation comes last so it sees both
        // the restored costs and the reset budget.
        RefreshTopFields();
        RefreshAllRowUI();
        budgetManager.RecalculateFromPlacedBuildings(placementManager);
    }

    private void ApplyTopInputColor(Color colorToUse)
    {
        if (totalBudgetInput != null && totalBudgetInput.textComponent != null)
        {
            totalBudgetInput.textComponent.color = colorToUse;
        }
    }
}
