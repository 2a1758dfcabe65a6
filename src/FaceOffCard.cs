/*
 * Turns card rows from the database into card objects and manages the set of decks kept for each
 * game type. LoadCards returns decks from a binary save file when one exists and forceReload is
 * false. Otherwise it builds one FaceOffDeck per type from GetTypes, and SaveToFile, LoadFromFile
 * and DeleteFile all use one path under the persistent data folder. GetCardFromDb picks a subclass
 * or a plain card by type, then stamps the resolved type on it so GetTitle and GetInstructions
 * build their string keys from it. Reading a save file goes through DeckFileBinder, which rejects
 * any type outside the set a deck is made of.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

using SimpleJSON;

[System.Serializable]
public class FaceOffCard
{
    #region Public Constants

    //Card types
    public const string CARD_TYPE_KNOW_IT = "know-it";
    public const string CARD_TYPE_KNOW_IT_MULTIPLE = "know-it-multiple";
    public const string CARD_TYPE_KNOW_IT_BOOLEAN = "know-it-boolean";
    public const string CARD_TYPE_DRAW_IT = "draw-it";
    public const string CARD_TYPE_BUILD_IT = "build-it";
    public const string CARD_TYPE_ORDER = "order-it";
    public const string CARD_TYPE_ACT_IT = "act-it";
    public const string CARD_TYPE_PERFORM_IT = "perform-it";
    public const string CARD_TYPE_GUESS_IT = "guess-it";
    public const string CARD_TYPE_LIST_IT = "list-it";
    public const string CARD_TYPE_MATCH_IT = "match-it";

    //Card Point constants
    public const int DEFAULT_CARD_SUCCESS_POINTS = 2;
    public const int DEFAULT_CARD_FAIL_POINTS = -1;
    public const int DEFAULT_CARD_INCOMPLETE_POINTS = 0;

    public const int MEMORY_CARD_SUCCESS_POINTS = 1;
    public const int MEMORY_CARD_FAIL_POINTS = 0;
    public const int MEMORY_CARD_INCOMPLETE_POINTS = 0;

    public const int CATEGORY_PICKER_SUCCESS_POINTS = 1;
    public const int CATEGORY_PICKER_FAIL_POINTS = 0;
    public const int CATEGORY_PICKER_INCOMPLETE_POINTS = 0;

    public const int SEC_REMAINING_PER_POINT = 5;

    #endregion

    #region Instance Variables

    protected int cardId;

    protected string type;

    protected int successPts = DEFAULT_CARD_SUCCESS_POINTS;
    protected int failPts = DEFAULT_CARD_FAIL_POINTS;
    /// <summary>
    /// Starts at the int default of 0, the same as DEFAULT_CARD_INCOMPLETE_POINTS.
    /// </summary>
    protected int incompletePts;
    protected int secRemainingPerPoint = SEC_REMAINING_PER_POINT;

    //Card specific properties
    protected string answer;
    protected string hint;
    protected string phrase;
    protected string question;

    #endregion

    #region Properties

    public int CardId
    {
        get { return this.cardId; }
    }

    public string Type
    {
        get { return this.type; }
    }

    public int SuccessPts
    {
        get { return this.successPts; }
    }

    public int FailPts
    {
        get { return this.failPts; }
    }
    public int IncompletePoints
    {
        get { return this.incompletePts; }
    }

    public int SecRemainingPerPoint
    {
        get { return this.secRemainingPerPoint; }
    }

    #region Card Specific Properties

    /// <summary>
    /// Virtual because know-it-multiple cards return the text of their correct option instead of
    /// the stored answer field.
    /// </summary>
    public virtual string Answer
    {
        get { return this.answer; }
    }

    public string Hint
    {
        get { return this.hint; }
    }

    public string Phrase
    {
        get { return this.phrase; }
    }

    public string Question
    {
        get { return this.question; }
    }

    #endregion

    #endregion

    #region Public Class Methods


    /// <summary>
    /// Returns all the card types a Game Type
    /// </summary>
    /// <param name="gameType"></param>
    /// <returns></returns>
    public static List<string> GetTypes(string gameType)
    {
        // A new list is built on each call, so a caller such as GetDefaultPhoneTypes can remove
        // entries without changing later results. The two know-it subtypes are not listed here;
        // know-it cards are split into them in GetCardFromDb.
        List<string> result = new List<string>();
        result.Add(CARD_TYPE_ACT_IT);
        result.Add(CARD_TYPE_KNOW_IT);
        result.Add(CARD_TYPE_DRAW_IT);
        result.Add(CARD_TYPE_LIST_IT);
        result.Add(CARD_TYPE_MATCH_IT);
        result.Add(CARD_TYPE_BUILD_IT);
        result.Add(CARD_TYPE_PERFORM_IT);
        result.Add(CARD_TYPE_GUESS_IT);
        result.Add(CARD_TYPE_ORDER);

        return result;
    }

    /// <summary>
    /// The default Card Types for the tablet version for a specific game type
    /// </summary>
    public static List<string> GetDefaultTabletTypes(string gameType)
    {
        return GetTypes(gameType);
    }

    /// <summary>
    /// The default Card Types for the phone version
    /// </summary>
    public static List<string> GetDefaultPhoneTypes(string gameType)
    {
        List<string> result = GetTypes(gameType);

        //Remove build-it from the default cards for the phone
        result.Remove(CARD_TYPE_BUILD_IT);

        return result;
    }

    /// <summary>
    /// Loads decks from file if exists, otherwise builds new from DB
    /// </summary>
    /// <param name="forceReload">If true forces rebuild from DB</param>
    public static Dictionary<string, FaceOffDeck> LoadCards(string gameType, bool forceReload)
    {
        //Load from File first
        if (!forceReload)
        {
            // LoadFromFile returns null when no save file exists, which falls through to the
            // rebuild below.
            Dictionary<string, FaceOffDeck> fromFile = LoadFromFile(gameType);
            if (fromFile != null)
            {
                return fromFile;
            }
        }

        //If no file or forceReload is true, reload from DB
        Dictionary<string, FaceOffDeck> result = new Dictionary<string, FaceOffDeck>();
        List<string> allTypes = GetTypes(gameType);

        foreach (string type in allTypes)
        {
            // Each FaceOffDeck constructor queries the card database for that type and shuffles.
            // Dictionary.Add would throw on a repeated type, and GetTypes lists none twice.
            result.Add(type, new FaceOffDeck(type));
        }

        return result;
    }

    /// <summary>
    /// Only the nine GetTypes entries return true, so the derived know-it-multiple and
    /// know-it-boolean types return false.
    /// </summary>
    public static bool IsCardTypeUsed(string gameType, string cardType)
    {
        return GetTypes(gameType).Contains(cardType);
    }



    public static FaceOffCard GetCardFromDb(DbCard dbCard, string type)
    {
        //If this is a know-it card, fix the type
        if (type == FaceOffCard.CARD_TYPE_KNOW_IT)
        {
            // The test is a plain substring search of the raw JSON text. Data that contains
            // "answerOptions" anywhere becomes know-it-multiple, and data without it becomes
            // know-it-boolean.
            type = dbCard.json_data.IndexOf("answerOptions") < 0 ?
                FaceOffCard.CARD_TYPE_KNOW_IT_BOOLEAN : CARD_TYPE_KNOW_IT_MULTIPLE;
        }

        FaceOffCard result;

        if (type == CARD_TYPE_KNOW_IT_MULTIPLE)
        {
            result = FaceOffCardKnowItMultiple.GetCardFromDb(dbCard);
        }
        else if (type == CARD_TYPE_KNOW_IT_BOOLEAN)
        {
            result = FaceOffCardKnowItBoolean.GetCardFromDb(dbCard);
        }
        else if (type == CARD_TYPE_LIST_IT)
        {
            result = FaceOffCardListIt.GetCardFromDb(dbCard);
        }
        else if (type == CARD_TYPE_ORDER)
        {
            result = FaceOffCardOrderIt.GetCardFromDb(dbCard);
        }
        else if (type == CARD_TYPE_MATCH_IT)
        {
            // Match-it cards get the category picker points (1, 0, 0) and their JSON is never
            // parsed, so hint, answer, phrase and question stay null.
            result = new FaceOffCard();
            result.type = dbCard.type;
            result.cardId = dbCard.card_id;
            result.successPts = CATEGORY_PICKER_SUCCESS_POINTS;
            result.failPts = CATEGORY_PICKER_FAIL_POINTS;
            result.incompletePts = CATEGORY_PICKER_INCOMPLETE_POINTS;
        }
        else
        {

            // Any other type, such as act-it or draw-it, becomes a plain card that keeps the
            // default points (2, -1, 0) and reads four text fields from the JSON.
            result = new FaceOffCard();
            result.type = dbCard.type;
            result.cardId = dbCard.card_id;

            JSONNode node = JSON.Parse(dbCard.json_data);

            result.hint = node["hint"];
            result.answer = node["answer"];
            result.phrase = node["phrase"];
            result.question = node["question"];
        }

        // Overwrites the type the subclass copied from the row, so a know-it card reports
        // "know-it-boolean" or "know-it-multiple". Its title and instruction keys then use that
        // subtype.
        result.type = type;

        return result;
    }

    #endregion

    #region Public Virtual Methods

    public string GetTitle()
    {
        // For example, a draw-it card looks up "card_draw-it_title" through StringUtil.
        string titleKey = "card_" + this.type + "_title";
        return StringUtil.Instance.GetString(titleKey);
    }

    public virtual string GetInstructions(FaceOffTurn task)
    {
        string instructionsKey = "card_" + type + "_instructions";
        string result = StringUtil.Instance.GetString(instructionsKey);

        // Only this base version upper-cases the text; the know-it and order-it overrides return
        // the string unchanged.
        return result.ToUpper();
    }

    #endregion

    #region Save File Methods

    public static void SaveToFile(string gameType, Dictionary<string, FaceOffDeck> decks)
    {
        BinaryFormatter binaryFormatter = new BinaryFormatter();
        // The file name is "decks" followed by the game type, so gameType "A" gives "decksA.sav".
        // LoadFromFile and DeleteFile build the same path.
        FileStream fileStream = File.Create(UnityEngine.Application.persistentDataPath + "/decks" + gameType + ".sav");

        binaryFormatter.Serialize(fileStream, decks);
        fileStream.Close();
    }

    public static Dictionary<string, FaceOffDeck> LoadFromFile(string gameType)
    {
        if (File.Exists(UnityEngine.Application.persistentDataPath + "/decks" + gameType + ".sav"))
        {
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            // Every type named in the stream is resolved through DeckFileBinder, which throws
            // SerializationException for any type it does not allow.
            binaryFormatter.Binder = new DeckFileBinder();
            using (FileStream fileStream = File.Open(UnityEngine.Application.persistentDataPath + "/decks" + gameType + ".sav", FileMode.Open))
            {
                // The using block closes the stream even when Deserialize throws.
                return (Dictionary<string, FaceOffDeck>)binaryFormatter.Deserialize(fileStream);
            }
        }

        return null;
    }

    /// <summary>
    /// After deletion, the next LoadCards call without forceReload finds no file and rebuilds the
    /// decks from the database.
    /// </summary>
    public static void DeleteFile(string gameType)
    {
        if (File.Exists(UnityEngine.Application.persistentDataPath + "/decks" + gameType + ".sav"))
        {
            File.Delete(UnityEngine.Application.persistentDataPath + "/decks" + gameType + ".sav");
        }

    }

    #endregion

    #region Deck File Binder

    /// <summary>
    /// Only lets the types a saved deck file is made of be deserialized
    /// </summary>
    private sealed class DeckFileBinder : SerializationBinder
    {
        /// <summary>
        /// Resolves the stored assembly-qualified name. A name that does not resolve, or a type
        /// that IsAllowed rejects, ends deserialization with an exception.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type result = System.Type.GetType(typeName + ", " + assemblyName);

            if (result == null || !IsAllowed(result))
            {
                throw new SerializationException("Unexpected type in deck file: " + typeName);
            }

            return result;
        }

        /// <summary>
        /// Checks a type recursively. Arrays are judged by their element type, and generic
        /// collection types by each of their type arguments. For example, Dictionary&lt;string,
        /// FaceOffDeck&gt; passes because string and FaceOffDeck both pass, and
        /// List&lt;DbCardId&gt; passes through DbCardId.
        /// </summary>
        private static bool IsAllowed(Type type)
        {
            if (type.IsArray)
            {
                return IsAllowed(type.GetElementType());
            }

            if (type.Namespace == "System.Collections.Generic")
            {
                foreach (Type argument in type.GetGenericArguments())
                {
                    if (!IsAllowed(argument))
                    {
                        return false;
                    }
                }

                return true;
            }

            // These leaves cover the fields a saved deck holds: FaceOffDeck's string type,
            // List<DbCardId> ids and int index, plus DbCardId's int card id.
            return type == typeof(FaceOffDeck) || type == typeof(DbCardId) || type == typeof(string) || type == typeof(int);
        }
    }

    #endregion

}
