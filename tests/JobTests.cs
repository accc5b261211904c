/*
 * Plays the example's planner scene from scripted input lines, then checks the UI texts, the
 * stored costs, budgets and stats, and the placed markers. Each test builds a fresh PlannerScene.
 * Play points the console at one StringWriter per test and runs a Player over the joined lines, so
 * a test can read everything printed so far. Tests in the assembly run one at a time because
 * Console.SetOut swaps a process-wide writer and the lookups go through static members.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job of the planner played as a player plays it: the example's scene and typed commands.
/// Pixel (640, 360) looks at the plot's centre; (660, 380) at cell (1, 1); (5, 5) is off the plot.
/// </summary>
public class JobTests
{
    /// <summary>
    /// xUnit creates a new instance for each test method, so every test starts from its own scene.
    /// </summary>
    private readonly PlannerScene scene = new PlannerScene();
    /// <summary>
    /// This writer is shared by every Play call in one test, so output from earlier calls stays in
    /// the text that later calls return.
    /// </summary>
    private readonly StringWriter output = new StringWriter();

    /// <summary>
    /// The lines reach the Player as newline-separated input. The returned string is the whole
    /// output since the test began, not just the output of this call.
    /// </summary>
    private string Play(params string[] lines)
    {
        Console.SetOut(output);
        new Player(new StringReader(string.Join("\n", lines))).Run();
        return output.ToString();
    }

    private static string Text(string name) => Player.Find<TMP_Text>(name).text;
    private static TMP_InputField Field(string name) => Player.Find<TMP_InputField>(name);
    /// <summary>
    /// Inactive markers are included, so a marker under a deactivated object still counts.
    /// </summary>
    private static PlacedBuildingMarker[] Placed() => Object.FindObjectsOfType<PlacedBuildingMarker>(true);
    private BuildingDefinition Def(string id) => scene.placement.FindDefById(id);

    /// <summary>
    /// Selects the House and places it at the plot's centre pixel, then selects the Farm and places
    /// it at the pixel over cell (1, 1).
    /// </summary>
    private static readonly string[] PlaceHouseAndFarm =
        { "click HouseButton", "mouse 640 360", "press Mouse0", "click FarmButton", "mouse 660 380", "press Mouse0" };

    [Fact]
    public void MouseClicksPlaceBuildingsOnFreeCellsOfThePlot()
    {
        Play(PlaceHouseAndFarm);
        // The first press comes without a new mouse line and the second is off the plot; the
        // assertion below expects neither to add a Park.
        Play("click ParkButton", "press Mouse0", "mouse 5 5", "press Mouse0");

        var placed = Placed().OrderBy(m => m.buildingId).ToArray();
        Assert.Equal(new[] { "Farm", "House" }, placed.Select(m => m.buildingId));
        // A Farm on cell (1, 1) is expected at world position (2, 0, 2), and the House on the
        // centre cell at the origin.
        Assert.Equal((250, 2, new Vector3(2, 0, 2)), (placed[0].placedCost, placed[0].placedStats.foodProduction, placed[0].transform.position));
        Assert.Equal((100, 2, new Vector3(0, 0, 0)), (placed[1].placedCost, placed[1].placedStats.livability, placed[1].transform.position));
        // A budget of 1000 minus the House's 100 and the Farm's 250 leaves 650.
        Assert.Equal("Remaining: $650", Text("RemainingText"));
        // One cell for the House plus four for the Farm, matching the weights used in the scoring
        // test.
        Assert.Equal("5 / 1664", Text("CoverageText"));
        Assert.Equal("0.02", Text("FoodValue"));
        // Any placement makes scenario button A clickable, as the scenario test also checks.
        Assert.True(Player.Find<Button>("ScenarioAButton").interactable);
    }

    [Fact]
    public void PlannerCameraTurnsWithTheRightButtonAndFliesInsideItsBounds()
    {
        Transform camera = Player.Find<Camera>("PlannerCamera").transform;
        // A 100-pixel horizontal move with Mouse1 held is expected to yaw the camera by 20
        // degrees, and the E line to lift it to height 81.
        Play("mouse 740 360 Mouse1", "press E 5");
        Assert.Equal((20f, 81f), (camera.eulerAngles.y, camera.position.y), new Near());
        // With the Shift and Control modifiers, these two lines together are expected to take the
        // height from 81 to 83.8.
        Play("press LeftShift,E 5", "press LeftControl,Q 4");
        Assert.Equal(83.8f, camera.position.y, 3);
        // A very long Q run stops at height 0 instead of going below it.
        Play("press Q 1000");
        Assert.Equal(0f, camera.position.y, 3);
    }

    [Fact]
    public void KeyCClicksTheShowCostButton()
    {
        // Gives the same text as clicking ShowCostButton.
        Play("press C");
        Assert.Equal("Cost: $250", Text("CostText"));
    }

    [Fact]
    public void BudgetTableClampsStoresColoursAndResets()
    {
        // The cost 12000 is stored as 9999 and the total 120000 as 99999. Blue marks an edited
        // field, and white marks it after a reset.
        Play("click HouseButton", "mouse 640 360", "press Mouse0", "type CostInput#1 12000", "type TableTotalBudget 120000");
        Assert.Equal((9999, "9999", Color.blue), (Def("House").cost, Text("CurrentCost#1"), Field("CostInput#1").textComponent.color));
        // 99999 - 9999 = 90000, because the placed House is charged its edited cost.
        Assert.Equal((99999, "Remaining: $90000"), (scene.budget.totalBudget, Text("RemainingText")));

        // An empty cost and a total that is not a number both leave the last stored values in the
        // fields.
        Play("type CostInput#1 ", "type TableTotalBudget x");
        Assert.Equal(("9999", "99999"), (Field("CostInput#1").text, Field("TableTotalBudget").text));

        // Reset returns the House cost to 100 and the total to 1000, so the remaining budget is
        // 1000 - 100 = 900.
        Play("click TableResetButton");
        Assert.Equal((100, 1000, Color.white), (Def("House").cost, scene.budget.totalBudget, Field("CostInput#1").textComponent.color));
        Assert.Equal("Remaining: $900", Text("RemainingText"));
    }

    [Fact]
    public void TopBudgetFieldEditsTheTotalAndResets()
    {
        Play("type TopTotalBudget 2500");
        Assert.Equal(("Remaining: $2500", Color.blue), (Text("RemainingText"), Field("TopTotalBudget").textComponent.color));
        // -5 is stored as 0, and the non-number after it leaves that 0 in place.
        Play("type TopTotalBudget -5", "type TopTotalBudget oops");
        Assert.Equal((0, "0"), (scene.budget.totalBudget, Field("TopTotalBudget").text));
        Play("click TopResetButton");
        Assert.Equal(("Remaining: $1000", Color.white), (Text("RemainingText"), Field("TopTotalBudget").textComponent.color));
    }

    [Fact]
    public void ManualCostFieldEditsItsBuildingAndShowsAnUnknownIdAsItIs()
    {
        // This field edits the Farm, and 20000 is stored as 9999.
        Play("type ManualCostInput 20000");
        Assert.Equal((9999, "9999", Color.blue), (Def("Farm").cost, Field("ManualCostInput").text, Field("ManualCostInput").textComponent.color));
        Play("click ManualCostResetButton");
        Assert.Equal((250, Color.black), (Def("Farm").cost, Field("ManualCostInput").textComponent.color));

        // The object stays inactive while its fields are set, so activation runs Awake and
        // OnEnable with the fields already filled. For an id the placement manager does not know,
        // the name text shows the id unchanged.
        var go = new GameObject("Unknown");
        go.SetActive(false);
        ManualBuildingCostUI unknown = go.AddComponent<ManualBuildingCostUI>();
        (unknown.placementManager, unknown.buildingId, unknown.nameText) = (scene.placement, "Mill", go.AddComponent<TextMeshProUGUI>());
        go.SetActive(true);
        Assert.Equal("Mill", unknown.nameText.text);
    }

    [Fact]
    public void StatFieldsClampRescoreAtOnceAndResetAll()
    {
        // A threshold of 0 keeps coverage from scaling the scores in this test.
        scene.results.coverageThreshold = 0;
        // Food 7 is stored as 2, the highest value this field keeps.
        Play("click HouseButton", "mouse 640 360", "press Mouse0", "type HouseFood 7");
        Assert.Equal((2, "2", Color.blue), (Def("House").stats.foodProduction, Field("HouseFood").text, Field("HouseFood").textComponent.color));
        Assert.Equal("2.00", Text("FoodValue"));

        // A lone minus sign leaves food at 2, while -2 is accepted for livability.
        Play("type HouseFood -", "type HouseLivability -2");
        Assert.Equal((2, -2), (Def("House").stats.foodProduction, Def("House").stats.livability));

        // The reset restores the House's defaults: food 0 and livability 2.
        Play("click ResetStatsButton");
        Assert.Equal(("0", Color.black, "0.00"), (Field("HouseFood").text, Field("HouseFood").textComponent.color, Text("FoodValue")));
        Assert.Equal(2, Def("House").stats.livability);
        // The reset copies the defaults: changing the stats leaves them alone.
        Def("House").stats.climateAction = 0;
        Assert.Equal(-1, Def("House").defaultStats.climateAction);
    }

    [Fact]
    public void ScoresAreCellWeightedScaledByCoverageAndClamped()
    {
        // Before anything is placed, every score is zero and none of the 1664 cells is covered.
        Assert.Equal(("0.00", "0 / 1664"), (Text("FoodValue"), Text("CoverageText")));

        scene.results.coverageThreshold = 10;
        Play(PlaceHouseAndFarm);
        // Food (0 * 1 + 2 * 4) / 5 cells = 1.6, times 5 / 10 for coverage.
        Assert.Equal(("0.80", 0.8f), (Text("FoodValue"), Player.Find<Slider>("FoodBar").value), new Near());
        Assert.StartsWith("Food Production: 0.80\nClimate Action: -0.10", Text("ResultText"));

        scene.results.coverageThreshold = 0;
        // UpdateResult is called directly because no input line follows to trigger a rescore. A
        // livability of 40 is shown clamped to 2.00.
        Def("House").stats.livability = 40;
        scene.results.UpdateResult();
        Assert.Equal("2.00", Text("LivabilityValue"));
    }

    [Fact]
    public void SpendingIsTheCurrentCostOfEachPlacedBuilding()
    {
        Play(PlaceHouseAndFarm);
        // CostInput#1 edits the House, so spending becomes 300 + 250 and 1000 - 550 leaves 450.
        Play("type CostInput#1 300");
        Assert.Equal((450, "Remaining: $450"), (scene.budget.GetRemaining(), Text("RemainingText")));
    }

    [Fact]
    public void ExportAndLoadRestoreThePlan()
    {
        // A fresh temporary path keeps runs from reading each other's files.
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        // The empty line answers the first save dialog and cancels it; only the second export
        // writes the file, so exactly one "Exported" line is expected.
        Play("click ParkButton", "mouse 660 380", "press Mouse0", "click Scenario2Button", "click HideObjectAButton", "click ShowObjectBButton",
            "click ExportButton", "", "click ExportButton", path);
        string json = File.ReadAllText(path);
        Assert.Contains("\"scenarioIndex\": 2", json);
        Assert.Contains("\"budgetCurrent\": 850", json);
        Assert.Single(output.ToString().Split('\n'), l => l.Contains("Exported"));

        // Edits the saved plan: it moves the Park to x = 6, turns it 45 degrees and puts a record
        // with an unknown id first.
        SaveData data = JsonUtility.FromJson<SaveData>(json);
        data.placed[0].position.x = 6;
        data.placed[0].rotation = Quaternion.Euler(0, 45, 0);
        data.placed.Insert(0, new PlacedRecord { buildingId = "Mill" });
        File.WriteAllText(path, JsonUtility.ToJson(data, true));
        // Changes the scenario, the objects and the Park's cost, then tries to load a path that
        // does not exist. The remaining $500 afterwards shows that the failed load changed
        // nothing.
        Play("click Scenario1Button", "click ShowObjectAButton", "click HideObjectBButton", "type CostInput#3 500",
            "click LoadButton", path + ".missing");
        Assert.Equal("Remaining: $500", Text("RemainingText"));

        // The load skips the unknown Mill record and restores the Park's edited pose, the object
        // states and scenario 2. The Park is still charged the current cost of 500, not what the
        // file held.
        Play("click LoadButton", path);
        PlacedBuildingMarker park = Assert.Single(Placed());
        Assert.Equal(("Park", new Vector3(6, 0, 2), 45f), (park.buildingId, park.transform.position, park.transform.eulerAngles.y), new Near());
        Assert.Equal((false, true), (scene.objectA.activeSelf, scene.objectB.activeSelf));
        Assert.Equal(2, Player.Find<ScenarioButtonsController>("ScenarioButtons").GetCurrentScenario());
        Assert.Equal(("Remaining: $500", "2 / 1664"), (Text("RemainingText"), Text("CoverageText")));
        File.Delete(path);
    }

    [Fact]
    public void ScenarioButtonsPickTheScenarioAndButtonAWaitsForAPlacement()
    {
        // Scenario 1 is selected at the start. Button A is refused until something is placed, and
        // then it selects scenario 3.
        var scenarios = Player.Find<ScenarioButtonsController>("ScenarioButtons");
        Assert.Equal(1, scenarios.GetCurrentScenario());
        Assert.Contains("ScenarioAButton can't be clicked", Play("click ScenarioAButton"));
        Play("click Scenario2Button");
        Assert.Equal(2, scenarios.GetCurrentScenario());
        Play("click HouseButton", "mouse 640 360", "press Mouse0", "click ScenarioAButton");
        Assert.Equal(3, scenarios.GetCurrentScenario());
    }

    [Fact]
    public void ShowCostButtonShowsTheCostAndClearCostClearsIt()
    {
        Play("click ShowCostButton");
        Assert.Equal("Cost: $250", Text("CostText"));
        Play("click ClearCostButton");
        Assert.Equal("Cost:", Text("CostText"));
    }

    [Fact]
    public void EnterVRStartsXRMovesTheRigAndEndsPlanning()
    {
        // The House is selected and the mouse is over the plot, but after entering VR the click
        // must not place it.
        Play("click HouseButton", "mouse 640 360");
        PlanToVR planToVR = Player.Find<PlanToVR>("PlanToVR");
        // The writer is set before EnterVR, so the XR start-up log lands in the output.
        Console.SetOut(output);
        planToVR.EnterVR();
        // A second call must not start XR again: the log below holds one "XR running" line.
        planToVR.EnterVR();
        string log = Play("press Mouse0", "show");

        Assert.Single(log.Split('\n'), l => l.StartsWith("XR running"));
        // The rig's position plus a camera height of 1.6 and a yaw of 45 degrees.
        Assert.Contains("VRCamera [camera] at (10.00, 1.60, -20.00) rotation (0.00, 45.00, 0.00)", log);
        Assert.Contains("VRText: VR view", log);
        Assert.DoesNotContain("PlannerCanvas", log);
        Assert.Equal(new Vector3(10, 0, -20), scene.vrRig.transform.position);
        Assert.Empty(Placed());
    }

    [Fact]
    public void ResultPopupIsHiddenUntilShownAndItsCloseButtonHidesIt()
    {
        Assert.False(scene.popup.rootPanel.activeSelf);
        // Each of the seven values is printed on its own line under the labels A to G.
        scene.popup.Show(1, 2, 3, 4, 5, 6, 7);
        Assert.Equal("A: 1\nB: 2\nC: 3\nD: 4\nE: 5\nF: 6\nG: 7\n", Text("PopupText"));
        Play("click PopupCloseButton");
        Assert.False(scene.popup.rootPanel.activeSelf);
    }

    [Fact]
    public void QuitButtonLogsAndEndsTheProgram()
    {
        // Quit logs its line and ends the run, so the following "show" prints nothing.
        string log = Play("click QuitButton", "show");
        Assert.Equal("Application Quit", log.Trim());
    }

    /// <summary>Compares floats in tuples to two decimals.</summary>
    private class Near : System.Collections.Generic.IEqualityComparer<object>
    {
        /// <summary>
        /// Both sides are turned into text with every number rounded to two decimals, so tuples and
        /// vectors compare by that printed form.
        /// </summary>
        public new bool Equals(object a, object b) => Round(a) == Round(b);
        /// <summary>
        /// A constant hash sends every comparison on to Equals.
        /// </summary>
        public int GetHashCode(object o) => 0;
        private static string Round(object o) => System.Text.RegularExpressions.Regex.Replace(o.ToString(), @"-?\d+(\.\d+)?", m => double.Parse(m.Value).ToString("F2"));
    }
}
