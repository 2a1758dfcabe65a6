using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Trivia, CategoryPicker, Memory and Order: the games played by tapping or dragging things on the
/// task panel, and the prefabs their controllers instantiate (category items, memory tiles).
/// </summary>
public static class TurnBoardScreens
{
    private const string ICON_STAR = "Sprites/Icons/UI_icons/SOLID_STAR";
    private const string ICON_CANCEL = "Sprites/Icons/UI_icons/cancel";

    /// <summary>One pick of the category grid; CategoryPickerTurnController.CreateItems places nine.</summary>
    public static readonly GameObject CategoryItem = GameObject.CreatePrefab("Item", BuildCategoryItem);

    /// <summary>One memory tile; MemoryTurnController.PlaceCards places 24.</summary>
    public static readonly GameObject MemoryTile = GameObject.CreatePrefab("Tile", BuildMemoryTile);

    // ---------------------------------------------------------------- Trivia

    public static GameObject BuildTrivia()
    {
        TriviaTurnController turn = TurnScreens.BuildFrame<TriviaTurnController>("Trivia");
        GameObject task = turn.taskPanel;

        turn.question = Ui.Text(task, "Question", string.Empty, 0, 170, 900, 130);
        turn.answer1 = Answer(task, "Answer1", string.Empty, -240, 10, () => turn.SelectMultipleChoiceAnswer(1));
        turn.answer2 = Answer(task, "Answer2", string.Empty, 240, 10, () => turn.SelectMultipleChoiceAnswer(2));
        turn.answer3 = Answer(task, "Answer3", string.Empty, -240, -130, () => turn.SelectMultipleChoiceAnswer(3));
        turn.answer4 = Answer(task, "Answer4", string.Empty, 240, -130, () => turn.SelectMultipleChoiceAnswer(4));
        turn.answerTrue = Answer(task, "True", "True", -240, -60, () => turn.SelectBooleanAnswer(true));
        turn.answerFalse = Answer(task, "False", "False", 240, -60, () => turn.SelectBooleanAnswer(false));

        turn.resultsMissedSummary = Ui.Text(turn.resultsPanel, "MissedSummary", string.Empty, 0, 40, 900, 60);

        return TurnScreens.FinishFrame(turn);
    }

    /// <summary>
    /// An answer button: its box edge, the three result markers (inactive) and its label, which
    /// holds the answer text.
    /// </summary>
    private static TriviaAnswerController Answer(GameObject parent, string name, string label, float x, float y, UnityAction onClick)
    {
        const float w = 440;
        const float h = 110;
        GameObject go = Ui.Panel(parent, name, x, y, w, h);
        Image icon = go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        TriviaAnswerController answer = go.AddComponent<TriviaAnswerController>();
        answer.icon = icon;
        answer.boxEdge = Ui.Image(go, "Edge", null, 0, 0, w, h);
        answer.correctSelection = TurnScreens.Marker(go, "Correct", ICON_STAR, w / 2 - 35, 0, 50, 50);
        answer.incorrectSelection = TurnScreens.Marker(go, "Wrong", ICON_CANCEL, w / 2 - 35, 0, 50, 50);
        answer.correctNotSelected = TurnScreens.Marker(go, "RightAnswer", ICON_STAR, w / 2 - 35, 0, 50, 50);
        answer.answerText = Ui.Text(go, "Label", label, -20, 0, w - 90, h);
        answer.words = answer.answerText;
        return answer;
    }

    // ---------------------------------------------------------------- CategoryPicker

    public static GameObject BuildCategoryPicker()
    {
        CategoryPickerTurnController turn = TurnScreens.BuildFrame<CategoryPickerTurnController>("CategoryPicker");
        GameObject canvas = turn.gameObject;
        GameObject task = turn.taskPanel;

        // The category, above the 3x3 grid of picks (items at x -322..324, y -210..50 in Items).
        turn.word = Ui.Text(task, "Category", string.Empty, 0, 170, 860, 60);
        turn.itemParent = Ui.Panel(task, "Items", 0, -60, 0, 0);
        turn.item = CategoryItem;

        TurnScreens.WordColumns(turn.resultsPanel, "Named", "Missed",
            out turn.resultsSuccessWords_col1, out turn.resultsSuccessWords_col2,
            out turn.resultsFailedWords_col1, out turn.resultsFailedWords_col2);

        // The other team moderates: the intro's Continue hands the device over first.
        turn.promptPanel = TurnScreens.FullPanel(canvas, "Prompt", false);
        turn.promptText = Ui.Text(turn.promptPanel, "Text", string.Empty, 0, 120, 860, 130);
        turn.promptCategory = Ui.Text(turn.promptPanel, "Category", string.Empty, 0, 0, 860, 60);
        Ui.Button(turn.promptPanel, "Start", "Start", 0, -200, turn.StartTask, 260, 80);
        turn.initialContinueButton.onClick.RemoveAllListeners();
        turn.initialContinueButton.onClick.AddListener(turn.ShowPromptPanel);

        return TurnScreens.FinishFrame(turn);
    }

    /// <summary>
    /// A pick: a button whose only Text is its label (CreateItems writes the pick into the first
    /// Text), an empty box and a tick shown once the moderator taps it.
    /// </summary>
    private static GameObject BuildCategoryItem()
    {
        Button button = Ui.Button(null, "Item", string.Empty, 0, 0, null, 300, 110);
        GameObject go = button.gameObject;
        CategoryItemController item = go.AddComponent<CategoryItemController>();
        button.onClick.AddListener(item.ItemClicked);
        Text label = TurnScreens.LabelOf(button);
        label.transform.localPosition = new Vector3(25, 0, 0);
        ((RectTransform)label.transform).sizeDelta = new Vector2(240, 100);
        item.boxImage = Ui.Image(go, "Box", null, -120, 0, 40, 40).gameObject;
        item.correctImage = TurnScreens.Marker(go, "Tick", ICON_STAR, -120, 0, 40, 40);
        return go;
    }

    // ---------------------------------------------------------------- Memory

    public static GameObject BuildMemory()
    {
        MemoryTurnController turn = TurnScreens.BuildFrame<MemoryTurnController>("Memory");

        // Tiles sit at x -410..410 and y -285..144 in Tiles, 150x130 each: y -364..195 here, below
        // the timer row.
        turn.tileParent = Ui.Rect(Ui.Panel(turn.taskPanel, "Tiles", 0, -14, 0, 0));
        turn.tile = MemoryTile;

        return TurnScreens.FinishFrame(turn);
    }

    /// <summary>
    /// A face-down tile: a button with its face, the "Tile Back" image, hidden until the "flip"
    /// animation shows it and "flip back" hides it again.
    /// </summary>
    private static GameObject BuildMemoryTile()
    {
        Button button = Ui.Button(null, "Tile", string.Empty, 0, 0, null, 150, 130);
        GameObject go = button.gameObject;
        go.AddComponent<AudioSource>();
        Animator animator = go.AddComponent<Animator>();
        MemoryTileController tile = go.AddComponent<MemoryTileController>();
        button.onClick.AddListener(tile.TileClicked);
        GameObject face = Ui.Image(go, "Tile Back", null, 0, 0, 130, 110).gameObject;
        face.SetActive(false);
        animator.AddClip("flip", () => face.SetActive(true));
        animator.AddClip("flip back", () => face.SetActive(false));
        // A matched pair shows for a moment, then its tiles slide away (TakeAwayTile, which no
        // code calls: the clip's end calls it), so a matched tile cannot be picked again.
        animator.AddClip("correct", () => tile.taskController.StartCoroutine(TurnScreens.After(0.6f, tile.TakeAwayTile)));
        return go;
    }

    // ---------------------------------------------------------------- Order

    public static GameObject BuildOrder()
    {
        OrderTurnController turn = TurnScreens.BuildFrame<OrderTurnController>("Order");
        GameObject task = turn.taskPanel;

        turn.question = Ui.Text(task, "Question", string.Empty, 0, 180, 900, 130);

        // The pad's only children are the four items, in a row 200 px apart; a drag swaps them.
        GameObject pad = Ui.Panel(task, "OrderPad", 0, 20, 800, 120);
        OrderPadController padController = pad.AddComponent<OrderPadController>();
        padController.turnController = turn;
        turn.orderPadController = padController;
        turn.answer1 = Item(pad, "Answer1", -300, padController);
        turn.answer2 = Item(pad, "Answer2", -100, padController);
        turn.answer3 = Item(pad, "Answer3", 100, padController);
        turn.answer4 = Item(pad, "Answer4", 300, padController);

        // Right, wrong or skipped, shown under the row (it hides itself when it first wakes).
        GameObject result = Ui.Panel(task, "Result", 0, -120, 520, 90);
        Animator resultAnimator = result.AddComponent<Animator>();
        OrderAnswer orderAnswer = result.AddComponent<OrderAnswer>();
        // The result shows for as long as the answer is shown (1 s), then the clip's end hides it
        // (Hide, which no code calls); a newer result restarts the clip.
        int shown = 0;
        resultAnimator.AddClip("showResult", () =>
        {
            int mine = ++shown;
            turn.StartCoroutine(TurnScreens.After(1f, () =>
            {
                if (mine == shown)
                {
                    orderAnswer.Hide();
                }
            }));
        });
        orderAnswer.resultImage = Ui.Image(result, "Icon", null, -210, 0, 70, 70);
        orderAnswer.resultText = Ui.Text(result, "Text", string.Empty, 45, 0, 420, 70);
        turn.orderAnswer = orderAnswer;

        Ui.Button(task, "GiveUp", "Give Up", -200, -250, turn.GiveUp, 280, 90);
        Ui.Button(task, "Check", "Check", 200, -250, turn.AttemptAnswer, 280, 90);

        return TurnScreens.FinishFrame(turn);
    }

    /// <summary>An answer tile: a touchable box with its text and a success mark (inactive).</summary>
    private static OrderItem Item(GameObject pad, string name, float x, OrderPadController padController)
    {
        Image box = Ui.Touchable(pad, name, null, x, 0, 180, 100);
        OrderItem item = box.gameObject.AddComponent<OrderItem>();
        item.itemTextObject = Ui.Text(box.gameObject, "Label", string.Empty, 0, 0, 170, 90);
        item.successObject = TurnScreens.Marker(box.gameObject, "Success", ICON_STAR, 70, 30, 30, 30);
        item.orderPadController = padController;
        return item;
    }
}
