/*
 * Builds the whole planner scene in code and then starts it. Every object is created through Make,
 * and the managers and UI scripts get their references wired to each other directly, so nothing is
 * looked up at run time. Buttons get their listeners here, and the building and table-row
 * templates are taken out of the scene as prefab assets. Because every field is set before
 * Engine.Load, each Awake and OnEnable already sees its references. The single Engine.Frame that
 * follows then runs Start and the first Update.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The scene Unity would load, built in code with every field set before the first Awake, then
/// started with one frame run.
/// </summary>
public class PlannerScene
{
    /// <summary>
    /// Used both as the plot's layer and, shifted, as the raycast mask: 1 &lt;&lt; 8 = 256.
    /// Physics.Raycast keeps only colliders whose layer bit is in the mask, so placement rays can
    /// hit only the plot.
    /// </summary>
    public const int PlotLayer = 8;

    public readonly PlacementManager placement;
    public readonly BudgetManager budget;
    public readonly ResultManager results;
    public readonly ResultPopupUI popup;
    public readonly GameObject objectA, objectB, vrRig;

    private readonly Transform ui;

    public PlannerScene()
    {
        // Clears objects, input, the quit flag and the XR manager left by any earlier scene, so
        // building a second PlannerScene starts from an empty world.
        Engine.Reset();

        // The plot: a box whose top is at y = 0, 64 x 26 cells of 2 units, on its own layer.
        PlotArea plot = Make<PlotArea>("Plot");
        plot.transform.position = new Vector3(0, -0.5f, 0);
        plot.gameObject.layer = PlotLayer;
        BoxCollider plotBox = plot.gameObject.AddComponent<BoxCollider>();
        plotBox.size = new Vector3(128, 1, 52);
        plot.plotCollider = plotBox;
        // Every other object stays on layer 0, which this mask excludes.
        plot.plotLayerMask = 1 << PlotLayer;

        placement = Make<PlacementManager>("PlacementManager");
        placement.plotArea = plot;
        placement.buildings = new[]
        {
            Building("House", 100, 1, new BuildingStats { climateAction = -1, economicDevelopment = 1, biodiversity = -1, livability = 2 }),
            Building("Farm", 250, 4, new BuildingStats { foodProduction = 2, economicDevelopment = 1, biodiversity = -1 }),
            Building("Park", 150, 2, new BuildingStats { climateAction = 2, economicDevelopment = -1, biodiversity = 2, livability = 1 }),
        };

        // The planner camera looks straight down on the plot from 80 units up.
        Camera camera = Make<Camera>("PlannerCamera");
        camera.transform.position = new Vector3(0, 80, 0);
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        placement.planCamera = camera;
        BoundsProvider bounds = Make<BoundsProvider>("CameraBounds");
        // With its centre at y = 50 and size 200 x 100 x 200, the box spans x and z from -100 to
        // 100 and y from 0 to 100. It is handed to the free-fly controller on the planner camera.
        bounds.transform.position = new Vector3(0, 50, 0);
        bounds.box = bounds.gameObject.AddComponent<BoxCollider>();
        bounds.box.size = new Vector3(200, 100, 200);
        camera.gameObject.AddComponent<MainCameraFreeFlyController>().boundsProvider = bounds;

        Canvas canvas = Make<Canvas>("PlannerCanvas");
        ui = canvas.transform;
        for (int i = 0; i < placement.buildings.Length; i++)
        {
            // A for-loop variable is shared by every lambda. Capturing i directly would make each
            // button call SelectBuilding(3), which the clamp turns into 2. The copy gives the
            // buttons 0, 1 and 2.
            int index = i;
            Button(placement.buildings[i].id + "Button", () => placement.SelectBuilding(index));
        }

        budget = Make<BudgetManager>("BudgetManager");
        // Both are set so that ResetBudget returns to this same 1000.
        budget.totalBudget = budget.defaultTotalBudget = 1000;
        budget.remainingText = Make<TextMeshProUGUI>("RemainingText", ui);
        placement.budgetManager = budget;

        BudgetTableUI table = Make<BudgetTableUI>("BudgetTable", ui);
        table.placementManager = placement;
        table.budgetManager = budget;
        table.totalBudgetInput = Field("TableTotalBudget");
        table.contentRoot = Make<Transform>("TableContent", ui);
        // The row is built as a root object with its two texts and cost field as children.
        // Engine.Asset then removes the whole tree from the scene, so the row gets no messages and
        // Player cannot find it. The table receives it only as a template.
        BudgetTableRow row = Make<BudgetTableRow>("BudgetRow");
        row.idText = Make<TextMeshProUGUI>("Id", row.transform);
        row.currentCostText = Make<TextMeshProUGUI>("CurrentCost", row.transform);
        row.costInput = Field("CostInput", row.transform);
        Engine.Asset(row.gameObject);
        table.rowPrefab = row;
        Button("TableResetButton", table.ResetToDefault);

        BudgetTopUI top = Make<BudgetTopUI>("BudgetTop", ui);
        top.budgetManager = budget;
        top.placementManager = placement;
        top.totalBudgetInput = Field("TopTotalBudget");
        Button("TopResetButton", top.ResetToDefault);

        ManualBuildingCostUI manual = Make<ManualBuildingCostUI>("ManualCost", ui);
        manual.placementManager = placement;
        manual.budgetManager = budget;
        manual.buildingId = "Farm";
        manual.nameText = Make<TextMeshProUGUI>("ManualCostName", ui);
        manual.costInput = Field("ManualCostInput");
        Button("ManualCostResetButton", manual.ResetToDefault);

        results = Make<ResultManager>("ResultManager", ui);
        results.placementManager = placement;
        (results.foodBar, results.foodValueText) = (Make<Slider>("FoodBar", ui), Make<TextMeshProUGUI>("FoodValue", ui));
        (results.climateBar, results.climateValueText) = (Make<Slider>("ClimateBar", ui), Make<TextMeshProUGUI>("ClimateValue", ui));
        (results.economyBar, results.economyValueText) = (Make<Slider>("EconomyBar", ui), Make<TextMeshProUGUI>("EconomyValue", ui));
        (results.biodiversityBar, results.biodiversityValueText) = (Make<Slider>("BiodiversityBar", ui), Make<TextMeshProUGUI>("BiodiversityValue", ui));
        (results.livabilityBar, results.livabilityValueText) = (Make<Slider>("LivabilityBar", ui), Make<TextMeshProUGUI>("LivabilityValue", ui));
        results.resultText = Make<TextMeshProUGUI>("ResultText", ui);
        results.coverageText = Make<TextMeshProUGUI>("CoverageText", ui);
        placement.resultManager = results;

        ManualStatsPanelUI statsPanel = Make<ManualStatsPanelUI>("StatsPanel", ui);
        statsPanel.placementManager = placement;
        statsPanel.resultManager = results;
        var items = new List<ManualStatItemUI>();
        // One input field for each building and each StatType value, named by the building id
        // followed by the stat name. Each field carries its own ManualStatItemUI, bound to that
        // building and stat.
        foreach (BuildingDefinition def in placement.buildings)
            foreach (ManualStatItemUI.StatType stat in Enum.GetValues<ManualStatItemUI.StatType>())
            {
                TMP_InputField field = Field(def.id + stat);
                ManualStatItemUI item = field.gameObject.AddComponent<ManualStatItemUI>();
                (item.placementManager, item.resultManager, item.buildingId, item.statType, item.inputField) = (placement, results, def.id, stat, field);
                items.Add(item);
            }
        statsPanel.statItems = items.ToArray();
        Button("ResetStatsButton", statsPanel.ResetAllStats);

        // Passing null leaves the button without a listener. ShowCostFromPM and KeyToClickButton
        // sit on the button's own object, and buildingIndex 1 is the Farm definition.
        ShowCostFromPM showCost = Button("ShowCostButton", null).gameObject.AddComponent<ShowCostFromPM>();
        showCost.gameObject.AddComponent<KeyToClickButton>();
        showCost.placementManager = placement;
        showCost.buildingIndex = 1;
        showCost.costText = Make<TextMeshProUGUI>("CostText", ui);
        Button("ClearCostButton", showCost.ClearCost);

        // Objects A and B are plain scene objects that buttons show and hide.
        objectA = Make<Renderer>("ObjectA").gameObject;
        objectB = Make<Renderer>("ObjectB").gameObject;
        // ObjectB starts inactive, so Load gives it no Awake, and Player neither lists nor finds
        // it until a Show button activates it.
        objectB.SetActive(false);
        // Creates ShowObjectAButton, HideObjectAButton, ShowObjectBButton and HideObjectBButton. A
        // foreach variable is fresh on each pass, so each lambda keeps its own target.
        foreach (GameObject target in new[] { objectA, objectB })
        {
            Button("Show" + target.name + "Button", () => target.SetActive(true));
            Button("Hide" + target.name + "Button", () => target.SetActive(false));
        }

        ScenarioButtonsController scenarios = Make<ScenarioButtonsController>("ScenarioButtons", ui);
        Button("Scenario1Button", () => scenarios.SetScenario(1));
        Button("Scenario2Button", () => scenarios.SetScenario(2));
        scenarios.buttonA = Button("ScenarioAButton", () => scenarios.SetScenario(3));
        // Starts locked. Player refuses clicks on a non-interactable button, and
        // NotifyPlacedAnything unlocks it once any PlacedBuildingMarker exists.
        scenarios.buttonA.interactable = false;
        placement.scenarioButtonsController = scenarios;

        SaveLoadManager saveLoad = Make<SaveLoadManager>("SaveLoadManager");
        (saveLoad.placement, saveLoad.budgetManager, saveLoad.resultManager) = (placement, budget, results);
        (saveLoad.scenarioButtonsController, saveLoad.objectA, saveLoad.objectB) = (scenarios, objectA, objectB);
        Button("ExportButton", saveLoad.Export);
        Button("LoadButton", saveLoad.Load);

        popup = Make<ResultPopupUI>("ResultPopup", ui);
        popup.rootPanel = Make<Transform>("PopupPanel", popup.transform).gameObject;
        popup.contentText = Make<TextMeshProUGUI>("PopupText", popup.rootPanel.transform);
        // Reparented under the popup panel, so the close button is active only while that panel
        // is.
        Button("PopupCloseButton", popup.Hide).transform.parent = popup.rootPanel.transform;

        // The VR rig waits away from the plot; its camera and canvas start hidden.
        PlanToVR planToVR = Make<PlanToVR>("PlanToVR");
        (planToVR.plannerCamera, planToVR.plannerCanvas, planToVR.placementManager) = (camera, canvas, placement);
        vrRig = Make<Transform>("VRRig").gameObject;
        vrRig.transform.position = new Vector3(0, 0, -60);
        planToVR.vrRoot = vrRig;
        planToVR.vrCamera = Make<Camera>("VRCamera", vrRig.transform);
        planToVR.vrCamera.transform.localPosition = new Vector3(0, 1.6f, 0);
        planToVR.vrCamera.gameObject.SetActive(false);
        planToVR.vrCanvas = Make<Canvas>("VRCanvas", vrRig.transform);
        Make<TextMeshProUGUI>("VRText", planToVR.vrCanvas.transform).text = "VR view";
        planToVR.vrCanvas.gameObject.SetActive(false);
        // A root-level marker at (10, 0, -20), turned 45 degrees about the vertical axis. It is
        // separate from the rig itself, which sits at (0, 0, -60).
        planToVR.vrStartPoint = Make<Transform>("VRStartPoint");
        planToVR.vrStartPoint.position = new Vector3(10, 0, -20);
        planToVR.vrStartPoint.rotation = Quaternion.Euler(0, 45, 0);
        planToVR.xrRuntimeController = Make<XRRuntimeController>("XRRuntime");
        Button("EnterVRButton", planToVR.EnterVR);

        QuitApplicationButton quit = Make<QuitApplicationButton>("Quit");
        Button("QuitButton", quit.QuitApplication);
        // Placed under the VR canvas, so this button stays inactive and unfindable until that
        // canvas is shown.
        Button("VRQuitButton", quit.QuitApplication).transform.parent = planToVR.vrCanvas.transform;

        // Integer halves of 1280 x 720 give (640, 360). ScreenPointToRay then yields a ray
        // straight down from (0, 80, 0), which meets the plot's top at the origin.
        Input.mousePosition = new Vector3(camera.pixelWidth / 2, camera.pixelHeight / 2, 0);
        // Load sends Awake and OnEnable only to scripts on active objects. The VR camera, VR
        // canvas and ObjectB were deactivated earlier and stay asleep. Frame then runs Start and
        // Update once.
        Engine.Load();
        Engine.Frame();
    }

    /// <summary>
    /// Makes a prefab with a Renderer and withdraws it from the scene. The starting cost and stats
    /// go into both the live and the default fields. BuildingStats is a struct, so defaultStats is
    /// an independent copy.
    /// </summary>
    private static BuildingDefinition Building(string id, int cost, int cellCount, BuildingStats stats)
    {
        GameObject prefab = Make<Renderer>(id).gameObject;
        Engine.Asset(prefab);
        return new BuildingDefinition { id = id, prefab = prefab, cost = cost, defaultCost = cost, cellCount = cellCount, stats = stats, defaultStats = stats };
    }

    /// <summary>
    /// A new GameObject already carries a Transform, so GetComponent returns it for
    /// Make&lt;Transform&gt; instead of adding a second one. Any other type is added.
    /// </summary>
    private static T Make<T>(string name, Transform parent = null) where T : Component, new()
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>
    /// Fields default to the UI canvas. The field's own object also gets the TextMeshProUGUI it
    /// uses as its textComponent.
    /// </summary>
    private TMP_InputField Field(string name, Transform parent = null)
    {
        TMP_InputField field = Make<TMP_InputField>(name, parent ?? ui);
        field.textComponent = field.gameObject.AddComponent<TextMeshProUGUI>();
        return field;
    }

    /// <summary>
    /// Every button is parented under the canvas; callers that need another parent reassign it
    /// afterwards.
    /// </summary>
    private Button Button(string name, UnityAction onClick)
    {
        Button button = Make<Button>(name, ui);
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }
}
