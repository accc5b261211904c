/*
 * Edits the cost of one building definition, found in PlacementManager by buildingId, through a
 * single input field. The definition is looked up again on Start and on every enable. Edits and
 * resets write the clamped cost straight into that shared definition, then ask BudgetManager to
 * recalculate placed buildings. The text is colored by whether the cost differs from defaultCost.
 */
using UnityEngine;
using TMPro;

public class ManualBuildingCostUI : MonoBehaviour
{
    [Header("References")]
    public PlacementManager placementManager;
    public BudgetManager budgetManager;

    [Tooltip("Must match BuildingDefinition.id exactly")]
    public string buildingId;

    [Header("UI")]
    public TextMeshProUGUI nameText;
    public TMP_InputField costInput;

    [Header("Colors")]
    public Color normalColor = Color.black;
    public Color modifiedColor = Color.blue;

    private BuildingDefinition def;

    void Start()
    {
        BindDefinition();
        RefreshUI();
    }

    void OnEnable()
    {
        BindDefinition();
        RefreshUI();
    }

    void BindDefinition()
    {
        def = null;

        if (placementManager == null || string.IsNullOrWhiteSpace(buildingId))
            return;

        def = placementManager.FindDefById(buildingId);
    }

    public void RefreshUI()
    {
        // When no definition matches, the label shows the raw buildingId and the input keeps
        // whatever text it had.
        if (def == null)
        {
            if (nameText != null) nameText.text = buildingId;
            return;
        }

        if (nameText != null)
            nameText.text = def.id;

        int clamped = Mathf.Clamp(def.cost, 0, 9999);
        def.cost = clamped;

        if (costInput != null)
        {
            costInput.contentType = TMP_InputField.ContentType.IntegerNumber;
            // RefreshUI runs on Start, on enable, on invalid input and on reset, so clearing first
            // keeps a single OnCostEdited listener.
            costInput.onEndEdit.RemoveAllListeners();
            costInput.onEndEdit.AddListener(OnCostEdited);
            costInput.text = clamped.ToString();
        }

        UpdateColor();
    }

    void OnCostEdited(string value)
    {
        // A failed lookup is retried here, so an id or manager assigned after enable still takes
        // effect on the next edit.
        if (def == null)
        {
            BindDefinition();
            if (def == null) return;
        }

        int parsed;
        if (!int.TryParse(value, out parsed))
        {
            RefreshUI();
            return;
        }

        parsed = Mathf.Clamp(parsed, 0, 9999);
        def.cost = parsed;

        if (costInput != null)
            costInput.text = def.cost.ToString();

        UpdateColor();

        if (budgetManager != null)
            budgetManager.RecalculateFromPlacedBuildings(placementManager);
    }

    void UpdateColor()
    {
        if (def == null || costInput == null || costInput.textComponent == null)
            return;

        bool isChanged = (def.cost != def.defaultCost);
        costInput.textComponent.color = isChanged ? modifiedColor : normalColor;
    }

    public void ResetToDefault()
    {
        if (def == null)
            BindDefinition();

        if (def == null) return;

        // defaultCost is clamped like an edited cost, e.g. a default of -5 resets to 0.
        def.cost = Mathf.Clamp(def.defaultCost, 0, 9999);
        RefreshUI();

        if (budgetManager != null)
            budgetManager.RecalculateFromPlacedBuildings(placementManager);
    }
}
