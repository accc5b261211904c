/*
 * Exports and imports the planning state as indented JSON through native file dialogs. Export
 * records each marked building's id and pose, plus two objects' active flags, the scenario index
 * and the remaining budget. Load reads the file and resets placement and budget. A coroutine then
 * waits one frame before it re-creates the prefabs, restores the objects and scenario, recomputes
 * the budget from the placed buildings and refreshes the results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using SFB; // Standalone File Browser

[Serializable]
public class SaveData
{
    public int budgetCurrent;
    public int scenarioIndex;
    public int outcomeValue;
    public bool objectAActive;
    public bool objectBActive;

    /// <summary>
    /// JsonUtility writes this list of a Serializable class as a JSON array of objects.
    /// </summary>
    public List<PlacedRecord> placed = new List<PlacedRecord>();
}

[Serializable]
public class PlacedRecord
{
    public string buildingId;
    /// <summary>
    /// JsonUtility stores Vector3 and Quaternion as their x, y, z (and w) fields.
    /// </summary>
    public Vector3 position;
    public Quaternion rotation;
}

public class SaveLoadManager : MonoBehaviour
{
    [Header("Refs")]
    public PlacementManager placement;
    public BudgetManager budgetManager;
    public ResultManager resultManager;

    [Header("Optional UI Controllers")]
    public ScenarioButtonsController scenarioButtonsController;

    [Header("Objects To Save State")]
    public GameObject objectA;
    public GameObject objectB;

    [Header("Default Save (Fallback)")]
    public string defaultFileName = "save.json";

    private string DefaultSavePath => Path.Combine(Application.persistentDataPath, defaultFileName);

    // ===== Button OnClick() =====
    public void Export()
    {
        string path = GetSavePathFromUser();
        // An empty path, as from a cancelled dialog, ends the export before anything is gathered.
        if (string.IsNullOrEmpty(path)) return;

        SaveData data = new SaveData();

        // Passing true also saves buildings on inactive objects.
        PlacedBuildingMarker[] markers = FindObjectsOfType<PlacedBuildingMarker>(true);
        foreach (var m in markers)
        {
            if (m == null) continue;
            if (string.IsNullOrEmpty(m.buildingId)) continue;

            data.placed.Add(new PlacedRecord
            {
                buildingId = m.buildingId,
                position = m.transform.position,
                rotation = m.transform.rotation
            });
        }

        data.objectAActive = (objectA != null) && objectA.activeSelf;
        data.objectBActive = (objectB != null) && objectB.activeSelf;

        // 시나리오 인덱스 저장
        if (scenarioButtonsController != null)
            data.scenarioIndex = scenarioButtonsController.GetCurrentScenario();
        else
            data.scenarioIndex = 1;

        if (budgetManager != null)
            data.budgetCurrent = budgetManager.GetRemaining();

        string json = JsonUtility.ToJson(data, true);
        try
        {
            File.WriteAllText(path, json);
            Debug.Log("✅ Exported: " + path);
        }
        catch (IOException e)
        {
            Debug.LogError("❌ Export failed: " + e.Message);
        }
    }

    // ===== Button OnClick() =====
    public void Load()
    {
        string path = GetLoadPathFromUser();
        if (string.IsNullOrEmpty(path)) return;

        if (!File.Exists(path))
        {
            Debug.LogWarning("❌ Save file not found: " + path);
            return;
        }

        string json;
        try
        {
            json = File.ReadAllText(path);
        }
        catch (IOException e)
        {
            Debug.LogError("❌ Load failed: " + e.Message);
            return;
        }

        SaveData data = JsonUtility.FromJson<SaveData>(json);

        // Checked before any reset, so a missing PlacementManager leaves the current scene
        // untouched.
        if (placement == null)
        {
            Debug.LogWarning("❌ PlacementManager missing on SaveLoadManager.");
            return;
        }

        // 복원 전 정리
        placement.ResetAll();
        if (budgetManager != null)
            budgetManager.ResetBudget();

        // The restore runs in a coroutine that yields one frame, so it starts only after the frame
        // in which ResetAll and ResetBudget ran.
        StartCoroutine(LoadAfterReset(data, path));
    }

    private IEnumerator LoadAfterReset(SaveData data, string loadedPath)
    {
        yield return null;

        // 배치물 복원
        foreach (var rec in data.placed)
        {
            var def = placement.FindDefById(rec.buildingId);
            if (def == null) continue;
            // Records with an unknown id or a definition without a prefab are dropped without a
            // message.
            if (def.prefab == null) continue;

            GameObject go = Instantiate(def.prefab, rec.position, rec.rotation);
            // Each instance goes to PlacementManager with its id right after it is created.
            placement.FixPlacedObjectAfterLoad(go, rec.buildingId);
        }

        // 외부 오브젝트 상태 복원
        if (objectA != null) objectA.SetActive(data.objectAActive);
        if (objectB != null) objectB.SetActive(data.objectBActive);

        // 시나리오 상태 복원
        if (scenarioButtonsController != null)
            scenarioButtonsController.SetScenarioFromLoad(data.scenarioIndex);

        // A 버튼 활성화 판정
        if (scenarioButtonsController != null)
            scenarioButtonsController.NotifyPlacedAnything();

        // Budget은 배치 기준으로 재계산
        if (budgetManager != null)
            budgetManager.RecalculateFromPlacedBuildings(placement);

        if (resultManager != null)
            resultManager.UpdateResult();

        Debug.Log("✅ Loaded: " + loadedPath);
    }

    // ===== User picks save location =====
    private string GetSavePathFromUser()
    {
        // 저장 다이얼로그
        return StandaloneFileBrowser.SaveFilePanel(
            "Export Save",
            "", // directory
            defaultFileName,
            "json"
        );
    }

    // ===== User picks file to load =====
    private string GetLoadPathFromUser()
    {
        // The "All Files" filter lets files without a .json extension be chosen.
        var extensions = new[]
        {
            new ExtensionFilter("JSON Files", "json"),
            new ExtensionFilter("All Files", "*"),
        };

        string[] selected = StandaloneFileBrowser.OpenFilePanel(
            "Load Save",
            "", // directory
            extensions,
            false // multiselect
        );

        // Multiselect is off, so only the first path matters; a null or empty result counts as
        // cancelled.
        if (selected == null || selected.Length == 0) return null;
        return selected[0];
    }
}
