/// <summary>
/// Maps each FaceOffCard type constant to the name of the scene that plays that card, using one
/// static switch that keeps no state.
/// </summary>
public class CardHelper
{
    /// <summary>
    /// The mini-game screen that plays each card type; both know-it kinds play in Trivia.
    /// </summary>
    public static string GetSceneName(string cardType)
    {
        switch (cardType)
        {
            case FaceOffCard.CARD_TYPE_KNOW_IT_BOOLEAN:
            case FaceOffCard.CARD_TYPE_KNOW_IT_MULTIPLE:
                return "Trivia";
            case FaceOffCard.CARD_TYPE_LIST_IT:
                return "CategoryPicker";
            case FaceOffCard.CARD_TYPE_MATCH_IT:
                return "Memory";
            case FaceOffCard.CARD_TYPE_ORDER:
                return "Order";
            case FaceOffCard.CARD_TYPE_ACT_IT:
                return "Charades";
            case FaceOffCard.CARD_TYPE_PERFORM_IT:
                return "ReverseCharades";
            case FaceOffCard.CARD_TYPE_GUESS_IT:
                return "ClueGiver";
            case FaceOffCard.CARD_TYPE_DRAW_IT:
                return "Drawing";
            case FaceOffCard.CARD_TYPE_BUILD_IT:
                return "Tangram";
            // Any other string gives null, and so does a null card type, because a C# string
            // switch sends null to default. Callers must check for null before they load a scene
            // by this name.
            default:
                return null;
        }
    }
}
