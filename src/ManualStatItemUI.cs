/*
 * Edits one stat of one building definition through an input field, choosing the definition by
 * buildingId and the stat by statType. Unlike the cost editors, it reacts to every keystroke via
 * onValueChanged. It clamps the value to -2..2, writes it into the definition's stats and asks
 * ResultManager to update. The isRefreshing flag stops the handler from reacting to text the
 * component sets itself.
 */
using UnityEngine;
using TMPro;

public class ManualStatItemUI : MonoBehaviour
{
    public enum StatType
    {
        Food,
        Climate,
        Economic,
        Biodiversity,
        Livability
    }

    public PlacementManager placementManager;
    public ResultManager resultManager;

    [Tooltip("Must match BuildingDefinition.id exactly")]
    public string buildingId;
    public StatType statType;

    public TMP_InputField inputField;

    public Color normalColor = Color.black;
    public Color modifiedColor = Color.blue;

    private BuildingDefinition def;
    private bool isRefreshing = false;

    void Start()
    {
        BindDefinition();

        if (inputField != null)
        {
            inputField.contentType = TMP_InputField.ContentType.IntegerNumber;
            // Removing before adding keeps a single listener if the handler is registered again on
            // the same field.
            inputField.onValueChanged.RemoveListener(OnInputChanged);
            inputField.onValueChanged.AddListener(OnInputChanged);
        }

        RefreshUI();
    }

    void OnEnable()
    {
        BindDefinition();
        RefreshUI();
    }

    void OnDestroy()
    {
        if (inputField != null)
            inputField.onValueChanged.RemoveListener(OnInputChanged);
    }

    void BindDefinition()
    {
        def = null;

        if (placementManager == null || string.IsNullOrEmpty(buildingId))
            return;

        def = placementManager.FindDefById(buildingId);
    }

    public void RefreshUI()
    {
        if (def == null || inputField == null) return;

        isRefreshing = true;

        // The stored stat is clamped and written back, e.g. a 5 becomes 2 in the definition as
        // well as in the field.
        int clamped = Mathf.Clamp(GetStatValue(), -2, 2);
        SetStatValue(clamped);

        inputField.text = clamped.ToString();
        UpdateInputColor();

        isRefreshing = false;
    }

    void OnInputChanged(string text)
    {
        if (isRefreshing) return;
        if (def == null || inputField == null) return;
        // Empty text and a lone minus sign are partial entries while typing a negative number, so
        // they are ignored rather than reset.
        if (string.IsNullOrWhiteSpace(text) || text == "-") return;

        int parsed;
        if (!int.TryParse(text, out parsed)) return;

        // Typing 7 stores 2 and replaces the text with 2. isRefreshing is raised around that
        // replacement so the handler does not run again on its own change.
        parsed = Mathf.Clamp(parsed, -2, 2);
        SetStatValue(parsed);

        isRefreshing = true;
        if (inputField.text != parsed.ToString())
            inputField.text = parsed.ToString();

        UpdateInputColor();
        isRefreshing = false;

        NotifyRecalculate();
    }

    int GetStatValue()
    {
        switch (statType)
        {
            case StatType.Food: return def.stats.foodProduction;
            case StatType.Climate: return def.stats.climateAction;
            case StatType.Economic: return def.stats.economicDevelopment;
            case StatType.Biodiversity: return def.stats.biodiversity;
            case StatType.Livability: return def.stats.livability;
        }
        // Only reached for a StatType value outside the five named cases.
        return 0;
    }

    int GetDefaultStatValue()
    {
        switch (statType)
        {
            case StatType.Food: return def.defaultStats.foodProduction;
            case StatType.Climate: return def.defaultStats.climateAction;
            case StatType.Economic: return def.defaultStats.economicDevelopment;
            case StatType.Biodiversity: return def.defaultStats.biodiversity;
            case StatType.Livability: return def.defaultStats.livability;
        }
        return 0;
    }

    void SetStatValue(int value)
    {
        // The stats are copied to a local, changed and assigned back, so the write lands in the
        // definition even if BuildingStats is a value type.
        BuildingStats stats = def.stats;

        switch (statType)
        {
            case StatType.Food: stats.foodProduction = value; break;
            case StatType.Climate: stats.climateAction = value; break;
            case StatType.Economic: stats.economicDevelopment = value; break;
            case StatType.Biodiversity: stats.biodiversity = value; break;
            case StatType.Livability: stats.livability = value; break;
        }

        def.stats = stats;
    }

    void UpdateInputColor()
    {
        if (inputField == null || inputField.textComponent == null || def == null)
            return;

        int current = GetStatValue();
        int defaultValue = GetDefaultStatValue();

        inputField.textComponent.color =
            (current == defaultValue) ? normalColor : modifiedColor;
    }

    void NotifyRecalculate()
    {
        if (resultManager != null)
        {
            resultManager.UpdateResult();
        }
        else
        {
            // The warning is only logged when placementManager is set, so an unconfigured item
            // stays silent.
            if (placementManager != null)
                Debug.LogWarning("[ManualStatItemUI] resultManager is missing.");
        }
    }
}
