using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Drawing and Tangram: the acting team picks an artist (prompt), the artist holds to view the
/// word (word panel), then draws it with a finger (Drawing) or builds it from three chosen shapes
/// (Tangram) while the team guesses; the results show a picture of the work.
/// </summary>
public static class TurnDrawingScreens
{
    private const string ICON_STAR = "Sprites/Icons/UI_icons/SOLID_STAR";
    private const float HeaderHalf = TurnScreens.HEADER_H / 2;

    /// <summary>
    /// ShapeTurnController's sprite paths in its order: toggle i, prefab i and SelectShape(i) are the
    /// same shape.
    /// </summary>
    private static readonly string[] ShapePaths =
    {
        "Sprites/Tangram/trapezoid", "Sprites/Tangram/circle", "Sprites/Tangram/star", "Sprites/Tangram/pie",
        "Sprites/Tangram/parallelogram", "Sprites/Tangram/lightning", "Sprites/Tangram/cloud", "Sprites/Tangram/fire",
        "Sprites/Tangram/triangle", "Sprites/Tangram/rectangle", "Sprites/Tangram/horseshoe", "Sprites/Tangram/square",
        "Sprites/Tangram/dialog", "Sprites/Tangram/wave", "Sprites/Tangram/diamond",
    };

    /// <summary>The shapes the pad instantiates, as tools in the toolbox and as pieces on the pad.</summary>
    private static readonly GameObject[] ShapePrefabs = CreateShapePrefabs();

    // ---------------------------------------------------------------- Drawing

    public static GameObject BuildDrawing()
    {
        TimedTurnController turn = TurnScreens.BuildFrame<TimedTurnController>("Drawing");
        GameObject canvas = turn.gameObject;

        AddTimedParts(turn, "Start", "Start", turn.StartTask);

        // The finger draws anywhere on the task area. The pad stays active from the first frame so
        // its Start (which turns drawing off) runs before EnableTask turns drawing on.
        GameObject pad = Ui.Panel(canvas, "DrawingPad", 0, -HeaderHalf, TurnScreens.W, TurnScreens.H - TurnScreens.HEADER_H);
        turn.drawingPad = pad.AddComponent<DrawLinesTouch>();

        turn.success = Ui.Button(turn.taskPanel, "GotIt", "Got It", 0, -305, turn.TaskSuccess, 240, 80).gameObject;
        turn.selectShapesPanel = null;

        return TurnScreens.FinishFrame(turn);
    }

    // ---------------------------------------------------------------- Tangram

    public static GameObject BuildTangram()
    {
        ShapeTurnController turn = TurnScreens.BuildFrame<ShapeTurnController>("Tangram");
        GameObject canvas = turn.gameObject;
        GameObject task = turn.taskPanel;

        AddTimedParts(turn, "Continue", "Continue", turn.ShowSelectShapesPanel);

        // Choosing three shapes: each change of a toggle reports its index.
        turn.selectShapesPanel = TurnScreens.FullPanel(canvas, "SelectShapes", false);
        Ui.Text(turn.selectShapesPanel, "Hint", "Pick three shapes to build with", 0, 250, 800, 50);
        Toggle[] toggles = new Toggle[ShapePaths.Length];
        for (int i = 0; i < ShapePaths.Length; i++)
        {
            int index = i;
            float x = -320 + (i % 5) * 160;
            float y = 150 - (i / 5) * 135;
            Toggle toggle = Ui.Toggle(turn.selectShapesPanel, ShapeName(i), ShapeLabel(i), x, y, on => turn.SelectShape(index), null, 120, 120);
            MenuScreens.BackgroundOf(toggle).sprite = Resources.Load<Sprite>(ShapePaths[i]);
            toggles[i] = toggle;
        }
        turn.shape0 = toggles[0];
        turn.shape1 = toggles[1];
        turn.shape2 = toggles[2];
        turn.shape3 = toggles[3];
        turn.shape4 = toggles[4];
        turn.shape5 = toggles[5];
        turn.shape6 = toggles[6];
        turn.shape7 = toggles[7];
        turn.shape8 = toggles[8];
        turn.shape9 = toggles[9];
        turn.shape10 = toggles[10];
        turn.shape11 = toggles[11];
        turn.shape12 = toggles[12];
        turn.shape13 = toggles[13];
        turn.shape14 = toggles[14];
        turn.shapeSelectContinue = Ui.Button(turn.selectShapesPanel, "Continue", "Continue", 0, -270, turn.SetToolboxShapes, 260, 80);

        // Toolbox at the top of the task area: the chosen shapes in white (top row) and black
        // (bottom row). A tool dragged below the toolbox becomes a piece on the pad; tapping a
        // slot adds a piece at the pad's centre.
        GameObject toolBox = Ui.Panel(task, "ToolBox", 0, 185, 420, 160);
        turn.toolBox = toolBox;
        turn.toolboxShape0 = Slot(toolBox, "Tool0", -130, 38, () => turn.ToolboxShapeSelected(0));
        turn.toolboxShape1 = Slot(toolBox, "Tool1", 0, 38, () => turn.ToolboxShapeSelected(1));
        turn.toolboxShape2 = Slot(toolBox, "Tool2", 130, 38, () => turn.ToolboxShapeSelected(2));
        turn.toolboxShape0b = Slot(toolBox, "Tool0b", -130, -38, () => turn.ToolboxShapeSelected(3));
        turn.toolboxShape1b = Slot(toolBox, "Tool1b", 0, -38, () => turn.ToolboxShapeSelected(4));
        turn.toolboxShape2b = Slot(toolBox, "Tool2b", 130, -38, () => turn.ToolboxShapeSelected(5));

        // The pad under the toolbox, where the pieces are dragged, pinched and turned.
        GameObject pad = Ui.Panel(task, "ShapePad", 0, -145, TurnScreens.W, 470);
        ShapePadController padController = pad.AddComponent<ShapePadController>();
        padController.shapePrefab0 = ShapePrefabs[0];
        padController.shapePrefab1 = ShapePrefabs[1];
        padController.shapePrefab2 = ShapePrefabs[2];
        padController.shapePrefab3 = ShapePrefabs[3];
        padController.shapePrefab4 = ShapePrefabs[4];
        padController.shapePrefab5 = ShapePrefabs[5];
        padController.shapePrefab6 = ShapePrefabs[6];
        padController.shapePrefab7 = ShapePrefabs[7];
        padController.shapePrefab8 = ShapePrefabs[8];
        padController.shapePrefab9 = ShapePrefabs[9];
        padController.shapePrefab10 = ShapePrefabs[10];
        padController.shapePrefab11 = ShapePrefabs[11];
        padController.shapePrefab12 = ShapePrefabs[12];
        padController.shapePrefab13 = ShapePrefabs[13];
        padController.shapePrefab14 = ShapePrefabs[14];
        padController.toolbox = Ui.Rect(toolBox);
        turn.shapePadController = padController;
        turn.drawingPad = null;

        // Held buttons that turn or resize the last touched piece; its only children are the four.
        GameObject manipulator = Ui.Panel(task, "Manipulator", -380, 185, 190, 130);
        Holder(manipulator, "RotateCW", "Rotate CW", -47, 32, () => padController.OnManipulatorPressed(1), padController.OnManipulatorReleased);
        Holder(manipulator, "RotateCCW", "Rotate CCW", 47, 32, () => padController.OnManipulatorPressed(2), padController.OnManipulatorReleased);
        Holder(manipulator, "Expand", "Expand", -47, -32, () => padController.OnManipulatorPressed(3), padController.OnManipulatorReleased);
        Holder(manipulator, "Shrink", "Shrink", 47, -32, () => padController.OnManipulatorPressed(4), padController.OnManipulatorReleased);
        padController.manipulator = manipulator;

        turn.success = Ui.Button(task, "GotIt", "Got It", 380, 185, turn.TaskSuccess, 200, 80).gameObject;

        return TurnScreens.FinishFrame(turn);
    }

    /// <summary>A toolbox slot: where a tool rests, and a tap adds its shape to the pad.</summary>
    private static GameObject Slot(GameObject toolBox, string name, float x, float y, UnityAction onClick)
    {
        return Ui.Button(toolBox, name, string.Empty, x, y, onClick, 100, 70).gameObject;
    }

    /// <summary>A press-and-hold control with a label.</summary>
    private static GameObject Holder(GameObject parent, string name, string label, float x, float y, UnityAction down, UnityAction up)
    {
        GameObject go = Ui.Image(parent, name, null, x, y, 90, 60).gameObject;
        Ui.Text(go, "Label", label, 0, 0, 90, 60);
        Ui.Hold(go, down, up);
        return go;
    }

    private static GameObject[] CreateShapePrefabs()
    {
        GameObject[] prefabs = new GameObject[ShapePaths.Length];
        for (int i = 0; i < ShapePaths.Length; i++)
        {
            string name = ShapeName(i);
            string path = ShapePaths[i];
            prefabs[i] = GameObject.CreatePrefab(name, () => BuildShape(name, path));
        }
        return prefabs;
    }

    /// <summary>
    /// A piece: the shape's image with a collider for touches, and its selection handle (a child
    /// named "Handle", shown while the piece is selected; touching it selects the piece).
    /// </summary>
    private static GameObject BuildShape(string name, string path)
    {
        GameObject go = Ui.Touchable(null, name, path, 0, 0, 120, 120).gameObject;
        TransformableObject shape = go.AddComponent<TransformableObject>();
        GameObject handle = Ui.Touchable(go, "Handle", null, 0, 0, 136, 136).gameObject;
        handle.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.3f);
        handle.SetActive(false);
        shape.handle = handle;
        return go;
    }

    private static string ShapeLabel(int index)
    {
        return ShapePaths[index].Substring(ShapePaths[index].LastIndexOf('/') + 1);
    }

    private static string ShapeName(int index)
    {
        string label = ShapeLabel(index);
        return char.ToUpperInvariant(label[0]) + label.Substring(1);
    }

    // ---------------------------------------------------------------- shared by both

    /// <summary>
    /// The prompt (pick an artist), the word panel (hold to view the word, swap it for time, then
    /// go on with startName), the Got It button, and the results' picture, symbol and share
    /// buttons. The intro's Continue opens the prompt.
    /// </summary>
    private static void AddTimedParts(TimedTurnController turn, string startName, string startLabel, UnityAction start)
    {
        GameObject canvas = turn.gameObject;

        turn.promptPanel = TurnScreens.FullPanel(canvas, "Prompt", false);
        turn.promptText = Ui.Text(turn.promptPanel, "Text", string.Empty, 0, 120, 860, 130);
        Ui.Button(turn.promptPanel, "ArtistReady", "Artist Ready", 0, -200, turn.ShowWordPanel, 300, 80);
        turn.initialContinueButton.onClick.RemoveAllListeners();
        turn.initialContinueButton.onClick.AddListener(turn.ShowPromptPanel);

        turn.wordPanel = TurnScreens.FullPanel(canvas, "WordPanel", false);
        Ui.Text(turn.wordPanel, "Hint", "Artist only: hold to see the word", 0, 240, 800, 50);
        GameObject view = Ui.Image(turn.wordPanel, "ViewWord", null, 0, 100, 520, 170).gameObject;
        ButtonSlider slider = view.AddComponent<ButtonSlider>();
        GameObject cover = Ui.Image(view, "Cover", null, 0, 0, 520, 170).gameObject;
        Ui.Text(cover, "Label", "HOLD TO VIEW", 0, 0, 500, 150);
        turn.word = Ui.Text(view, "Word", string.Empty, 0, 0, 500, 150);
        turn.word.gameObject.SetActive(false);
        slider.cover = cover;
        slider.concealedWord = turn.word.gameObject;
        slider.timedTurnController = turn;
        Ui.Hold(view, slider.OnPressed, slider.OnReleased);
        Ui.Text(turn.wordPanel, "TimeLabel", "Seconds to draw:", -70, -40, 300, 50);
        turn.viewWordTimer = Ui.Text(turn.wordPanel, "Time", string.Empty, 130, -40, 100, 50);
        turn.newWordButton = Ui.Button(turn.wordPanel, "NewWord", "New Word (-10 s)", -200, -220, turn.GetNewWord, 300, 80);
        turn.viewWordStart = Ui.Button(turn.wordPanel, startName, startLabel, 200, -220, start, 300, 80);
        // Enabled once the artist has viewed the word (SetWordViewed).
        turn.viewWordStart.interactable = false;
        turn.viewWordStart.GetComponent<ButtonAnimation>().SetEnabledColors(false);

        GameObject results = turn.resultsPanel;
        turn.resultsSymbol = Ui.Image(results, "Symbol", ICON_STAR, -300, 160, 100, 100);
        GameObject picture = Ui.Panel(results, "Picture", 0, -70, 360, 270);
        turn.resultsScreenshot = picture.AddComponent<RawImage>();
        turn.hourglass = Ui.Text(results, "Hourglass", "Sharing...", 0, -70, 200, 50).gameObject;
        turn.hourglass.SetActive(false);
        turn.facebookShare = Ui.Button(results, "ShareFacebook", "Facebook", -370, -70, turn.OnFacebookScreenshotShare, 180, 60).gameObject;
        turn.twitterShare = Ui.Button(results, "ShareTwitter", "Twitter", 370, -70, turn.OnTwitterScreenshotShare, 180, 60).gameObject;
    }
}
