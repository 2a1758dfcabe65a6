/*
 * A multiple-choice know-it card. Its JSON "answerOptions" array is stored by 1-based position,
 * and "answer" is read as the number of the correct option. IsIndexCorrect and the Answer override
 * both work from that number, and the instructions are not upper-cased.
 */
using System;
using System.Collections.Generic;

using SimpleJSON;

[System.Serializable]
public class FaceOffCardKnowItMultiple : FaceOffCard
{
    #region Instance Variables

    Dictionary<int, string> answerOptions = new Dictionary<int, string>();

    int correctIndex;

    #endregion

    #region Properties

    public int CorrectIndex
    {
        get { return correctIndex; }
    }

    #endregion

    #region Public Methods

    public string GetAnswerOption(int index)
    {
        // The Dictionary indexer throws KeyNotFoundException for any index outside 1 to the option
        // count.
        return answerOptions[index];
    }

    public bool IsIndexCorrect(int index)
    {
        return index == this.correctIndex;
    }

    #endregion

    #region Overrides

    public override string Answer
    {
        get { return this.answerOptions[this.correctIndex]; }
    }
   
    #endregion

    #region Public Class

    public static FaceOffCard GetCardFromDb(DbCard dbCard)
    {
        FaceOffCardKnowItMultiple result = new FaceOffCardKnowItMultiple();
        result.type = dbCard.type;
        result.cardId = dbCard.card_id;

        JSONNode node = JSON.Parse(dbCard.json_data);

        result.question = node["question"];

        result.correctIndex = node["answer"].AsInt;

        JSONArray jsonArray = node["answerOptions"].AsArray;

        for (int i = 0; i < jsonArray.Count; i++)
        {
            // Keys start at 1, so options ["a","b","c"] become 1→"a", 2→"b", 3→"c". With "answer"
            // 2, Answer returns "b" and IsIndexCorrect(2) is true.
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
