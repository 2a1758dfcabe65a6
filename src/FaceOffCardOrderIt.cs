/*
 * An order-it card. Its options are stored by 1-based position from the JSON array, and the
 * expected answer is always the order 1, 2, 3, 4. The question comes from the JSON, and the
 * instructions are not upper-cased.
 */
using System;
using System.Collections.Generic;

using SimpleJSON;
using System.Linq;

[System.Serializable]
public class FaceOffCardOrderIt : FaceOffCard
{
    #region Instance Variables

    List<int> correctOrder;

    Dictionary<int, string> answerOptions;

    #endregion

    #region Constructor

    public FaceOffCardOrderIt()
        : base()
    {
        // GetCardFromDb never replaces this list, so the correct order is always the first four
        // options in the order they appear in the stored array.
        this.correctOrder = new List<int>() { 1, 2, 3, 4 };
        this.answerOptions = new Dictionary<int, string>();
    }

    #endregion

    #region Properties

    public List<int> CorrectOrder
    {
        get { return this.correctOrder; }
    }

    #endregion

    #region Public methods
    public string GetAnswerOption(int index)
    {
        return answerOptions[index];
    }

    public bool IsOrderCorrect(List<int> guessedOrder)
    {
        // SequenceEqual needs the same length and order, so [1,2,3,4] is correct, while [1,2,4,3]
        // and [1,2,3] are not.
        return correctOrder.SequenceEqual(guessedOrder);
    }

    #endregion

    #region Public Class Methods

    public static FaceOffCard GetCardFromDb(DbCard dbCard)
    {
        FaceOffCardOrderIt result = new FaceOffCardOrderIt();
        result.type = dbCard.type;
        result.cardId = dbCard.card_id;

        JSONNode node = JSON.Parse(dbCard.json_data);

        result.question = node["question"];

        JSONArray jsonArray = node["answerOptions"].AsArray;

        for (int i = 0; i < jsonArray.Count; i++)
        {
            result.answerOptions.Add(i + 1, jsonArray[i]);
        }

        return result;
    }

    public override string GetInstructions(FaceOffTurn task)
    {
        string instructionsKey = "card_" + this.type + "_instructions";
        return StringUtil.Instance.GetString(instructionsKey);
    }

    #endregion
}
