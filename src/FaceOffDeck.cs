/*
 * A shuffled, cycling list of card ids for one card type, built from the card_types table and
 * saved to file along with the deck's position. DrawCard walks forward from the current index and
 * skips ids the game reports as used. It marks the chosen id as used, loads its row and hands it
 * to FaceOffCard.GetCardFromDb with the deck's type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class FaceOffDeck
{
    #region Instance Variables

    private string type;
    private List<DbCardId> cardIds;
    private int index;

    #endregion

    #region Constructor

    private FaceOffDeck()
    {
        //Serializes, so no constructor
    }

    public FaceOffDeck(string type)
    {
        this.type = type;

        string sql = "SELECT card_id FROM card_types WHERE type = ?";
        // Only the ids are kept; each card's full row is read when it is drawn.
        this.cardIds = FaceOffGame.Instance.CardsDbManager.Query<DbCardId>(sql, type);

        this.Shuffle();
    }

    #endregion

    #region Private Methods

    private int GetNextIndex()
    {
        // Wraps to the start, so a deck of three ids goes from index 0 to 1, to 2, and back to 0.
        if (this.index < cardIds.Count - 1)
        {
            return this.index + 1;
        }

        //Wrap around
        return 0;
    }

    #endregion

    #region Public Methods

    public FaceOffCard DrawCard()
    {
        if (cardIds.Count == 0)
        {
            UnityEngine.Debug.LogError("No cards found for type: " + type);
            return null;
        }

        int currCardId;
        int count = 0;
        int cardCount = cardIds.Count;

        do
        {
            //Card id at index
            currCardId = cardIds[this.index].card_id;

            //Increment index
            this.index = this.GetNextIndex();

            //Clear Card Ids
            if (count > cardCount)
            {
                // count counts the ids tried on this draw. Once it passes the number of ids in the
                // deck, the game's shared used-id set is cleared, so the loop can stop on an id
                // that is no longer reported as used.
                FaceOffGame.Instance.ClearUsedCardIds();
                count = 0;
            }

            count++;

        } while (FaceOffGame.Instance.IsCardIdUsed(currCardId));


        //Mark cardId as used
        FaceOffGame.Instance.UseCardId(currCardId);

        //Get card from DB
        string sql = "SELECT * FROM card WHERE card_id = ?";

        bool isSuccess;
        DbCard dbCard = FaceOffGame.Instance.CardsDbManager.QueryFirstRecord<DbCard>(out isSuccess, sql, currCardId);

        if (!isSuccess)
        {
            UnityEngine.Debug.LogError("Failed to load card.  CardId: " + currCardId);
            return null;
        }

        // Passes the deck's own type, so a know-it deck's cards are split into the boolean or
        // multiple subtype from their JSON.
        return FaceOffCard.GetCardFromDb(dbCard, this.type);
    }

    public void Shuffle()
    {
        NumberUtility.Shuffle(this.cardIds);
        // Drawing restarts at the first id of the new order.
        this.index = 0;
    }

    #endregion
}
