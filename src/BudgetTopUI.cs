/*
 * Binds a single total-budget input field to BudgetManager, without any per-building rows. Start
 * loads the clamped total into the field and attaches the edit handler. A valid edit is clamped to
 * 0–99999, stored through SetTotalBudget, redisplayed, recolored against defaultTotalBudget, and
 * followed by a recalculation of placed buildings. Invalid text reloads the stored total.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BudgetTopUI : MonoBehaviour
{
    public BudgetManager budgetManager;
    public PlacementManager placementManager;
    public TMP_InputField totalBudgetInput;

    public Color normalColor = Color.white;
    public Color modifiedColor = Color.blue;

    private void Start()
    {
        RefreshUI();
    }

    public void RefreshUI()
    {
        if (budgetManager == null || totalBudgetInput == null) return;

        int clamped = Mathf.Clamp(budgetManager.totalBudget, 0, 99999);
        budgetManager.totalBudget = clamped;

        totalBudgetInput.contentType = TMP_InputField.ContentType.IntegerNumber;
        totalBudgetInput.text = clamped.ToString();

        // RefreshUI runs on start, on invalid input and on reset, so listeners are cleared each
        // time to keep a single OnTotalBudgetEdited handler.
        totalBudgetInput.onEndEdit.RemoveAllListeners();
        totalBudgetInput.onEndEdit.AddListener(OnTotalBudgetEdited);

        UpdateColor();
    }

    private void OnTotalBudgetEdited(string value)
    {
        if (budgetManager == null) return;

        int parsed;
        if (!int.TryParse(value, out parsed))
        {
            RefreshUI();
            return;
        }

        parsed = Mathf.Clamp(parsed, 0, 99999);
        budgetManager.SetTotalBudget(parsed);

        totalBudgetInput.text = budgetManager.totalBudget.ToString();
        UpdateColor();

        budgetManager.RecalculateFromPlacedBuildings(placementManager);
    }

    public void ResetToDefault()
    {
        if (budgetManager == null) return;

        // ResetBudget restores the stored total before RefreshUI reads, clamps and displays it.
        budgetManager.ResetBudget();
        RefreshUI();
        budgetManager.RecalculateFromPlacedBuildings(placementManager);
    }

    private void UpdateColor()
    {
        if (totalBudgetInput == null) return;

        bool isChanged = (budgetManager.totalBudget != budgetManager.defaultTotalBudget);

        if (totalBudgetInput.textComponent != null)
        {
            totalBudgetInput.textComponent.color = isChanged ? modifiedColor : normalColor;
        }
    }
}
