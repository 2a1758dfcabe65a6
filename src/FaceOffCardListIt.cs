/*
 * A list-it card. The JSON "question" text becomes the category to pick from, and each
 * "answerOptions" entry becomes one pick, kept in array order. The card scores with the category
 * picker points: 1 for success, 0 for fail and 0 when incomplete.
 */
using System;
using System.Collections.Generic;

using SimpleJSON;

[System.Serializable]
public class FaceOffCardListIt : FaceOffCard
{
    #region Instance Variables

    List<string> picks = new List<string>();
    string pickCategory;

    #endregion

    #region Properties

    public string PickCategory
    {
        get { return this.pickCategory; }
    }

    public List<string> Picks
    {
        // Returns the card's own list, so changes a caller makes to it show up in this card.
        get { return this.picks; }
    }

    #endregion

    #region Public Class Methods

    public static FaceOffCard GetCardFromDb(DbCard dbCard)
    {
        FaceOffCardListIt result = new FaceOffCardListIt();
        result.type = dbCard.type;
        result.cardId = dbCard.card_id;
        result.successPts = CATEGORY_PICKER_SUCCESS_POINTS;
        result.failPts = CATEGORY_PICKER_FAIL_POINTS;
        result.incompletePts = CATEGORY_PICKER_INCOMPLETE_POINTS;

        JSONNode node = JSON.Parse(dbCard.json_data);
        result.pickCategory = node["question"];

        JSONArray jsonArray = node["answerOptions"].AsArray;

        for (int i = 0; i < jsonArray.Count; i++)
        {
            result.picks.Add(jsonArray[i]);
        }

        return result;
    }

    #endregion
}
