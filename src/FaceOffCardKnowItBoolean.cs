/*
 * A true/false know-it card. GetCardFromDb reads the hint and question from the row's JSON, and
 * reads the answer both as text and as a bool. IsAnswerCorrect compares the player's choice with
 * that bool, and the instructions come from the string table without upper-casing.
 */
using System;

using SimpleJSON;

[System.Serializable]
public class FaceOffCardKnowItBoolean : FaceOffCard
{
    #region Instance Variables

    private bool answerBoolean;

    #endregion

    #region Properties

    public bool AnswerBoolean
    {
        get { return this.answerBoolean; }
    }

    #endregion

    #region Public Methods

    public bool IsAnswerCorrect(bool answer)
    {
        return this.answerBoolean == answer;
    }

    #endregion

    #region Public Class Methods

    public static FaceOffCard GetCardFromDb(DbCard dbCard)
    {
        FaceOffCardKnowItBoolean result = new FaceOffCardKnowItBoolean();
        result.type = dbCard.type;
        result.cardId = dbCard.card_id;

        JSONNode node = JSON.Parse(dbCard.json_data);

        result.hint = node["hint"];
        result.answer = node["answer"];
        // answer keeps the raw JSON text for the Answer property, while answerBoolean holds its
        // AsBool reading, which IsAnswerCorrect uses.
        result.answerBoolean = node["answer"].AsBool; ;
        result.question = node["question"];

        return result;
    }

    public override string GetInstructions(FaceOffTurn task)
    {
        string instructionsKey = "card_" + this.type + "_instructions";
        return StringUtil.Instance.GetString(instructionsKey);
    }

    #endregion
}
