/*
 * Runs a category-picker turn. A moderator from the selecting team taps, in a 3×3 grid, the items
 * the acting team names within the time. Each tap toggles an item: selecting it records a part
 * success, and deselecting it undoes one. Picking all nine ends the turn early through ExpireTime.
 * The results panel then sorts the picks into found and missed lists, each split across two
 * columns. Base class flow is reused, with canSelect as the task enable flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.UI;

/* This class controls the behaviour of a category picker turn in a FaceOff card */
public class CategoryPickerTurnController : BaseTurnController
{
    /// <summary>
    /// The grid is 3×3, so CreateItems reads Picks[0] to Picks[8], and the card needs at least nine
    /// picks.
    /// </summary>
    protected const int NUM_ITEM_ROWS = 3;
    protected const int NUM_ITEM_COLUMNS = 3;

    public GameObject promptPanel;
    public Text promptText;
    public Text promptCategory;

    public GameObject item;
    public GameObject itemParent;

    public Text resultsSuccessWords_col1;
    public Text resultsSuccessWords_col2;
    public Text resultsFailedWords_col1;
    public Text resultsFailedWords_col2;

    protected FaceOffCardListIt pickerCard;
    protected bool canSelect;

    /// <summary>
    /// Indexes of the items that are selected now. UpdateResultsPanel uses them to sort the picks
    /// into found and missed.
    /// </summary>
    protected List<int> selectedIndexes = new List<int>();

    protected override void Start()
    {
        base.Start();
        // The current card must be a FaceOffCardListIt for this cast to succeed. word shows the
        // category here, replacing the answer that UpdateCard put there.
        pickerCard = (FaceOffCardListIt)currentCard;
        word.text = pickerCard.PickCategory;
        promptPanel.SetActive(false);
        CreateItems();
        canSelect = true;
    }

    protected override void UpdateResultsPanel()
    {
        base.UpdateResultsPanel();

        resultsFailedWords_col1.text = string.Empty;
        resultsFailedWords_col2.text = string.Empty;
        resultsSuccessWords_col1.text = string.Empty;
        resultsSuccessWords_col2.text = string.Empty;

        int successCounter = 0;
        int failCounter = 0;

        // Derived from the pick count; for example, 9 picks with 6 successes gives 3 failed parts.
        turn.FailedParts = pickerCard.Picks.Count - turn.SuccessfulParts;

        for (int i = 0; i < pickerCard.Picks.Count; i++)
        {
            if (selectedIndexes.Contains(i))
            {
                // Fills the first column while twice the counter is below the total. With 5
                // successes, counters 0 to 2 go to column 1 and counters 3 and 4 go to column 2.
                if (successCounter * 2 < turn.SuccessfulParts)
                {
                    resultsSuccessWords_col1.text += pickerCard.Picks[i] + "\n";
                }
                else
                {
                    resultsSuccessWords_col2.text += pickerCard.Picks[i] + "\n";
                }

                successCounter++;
            }
            else
            {
                if (failCounter * 2 < turn.FailedParts)
                {
                    resultsFailedWords_col1.text += pickerCard.Picks[i] + "\n";
                }
                else
                {
                    resultsFailedWords_col2.text += pickerCard.Picks[i] + "\n";
                }

                failCounter++;
            }
        }
    }

    public override void StartTask()
    {
        promptPanel.SetActive(false);
        base.StartTask();
    }

    /// <summary>
    /// Hides every panel, then shows the hand-off prompt with the score header. StartTask hides the
    /// prompt again.
    /// </summary>
    public void ShowPromptPanel()
    {
        SetVisiblePanel(PANEL_NONE);
        promptPanel.SetActive(true);
        header.SetActive(true);
        promptText.text = string.Format("Hand the device to {0}.\nThey will moderate this challenge.", FaceOffGame.Instance.SelectTeam.Name);
        
        promptCategory.text = string.Format("Category: {0}", pickerCard.PickCategory);
    }

    public void CreateItems()
    {
        // Each outer pass fills one x position, and each inner pass steps y up by 130. Items 0 to
        // 2 sit at x -322, items 3 to 5 at x 1 and items 6 to 8 at x 324, each at y -210, -80 and
        // 50.
        float xPosition = -322;
        float yPosition = -210;
        float yOrigin = yPosition;
        int index = 0;

        for (int row = 0; row < NUM_ITEM_ROWS; row++)
        {
            for (int column = 0; column < NUM_ITEM_COLUMNS; column++)
            {
                Vector3 position = new Vector3(0, 0, 0);
                Quaternion rotation = Quaternion.identity;
                GameObject itemObject = (GameObject)Instantiate(item, position, rotation);
                RectTransform itemRect = itemObject.GetComponent<RectTransform>();
                itemRect.SetParent(itemParent.transform);
                itemRect.localScale = Vector3.one;
                itemRect.localPosition = new Vector3(xPosition, yPosition, 0);

                CategoryItemController categoryItemController = itemObject.GetComponent<CategoryItemController>();
                categoryItemController.ItemIndex = index;
                categoryItemController.taskController = this;

                Text[] itemTexts = itemObject.GetComponentsInChildren<Text>(true);

                if (itemTexts.Length == 0)
                {
                    Debug.Log("itemText is null :(");
                }
                else
                {
                    // Only the first Text found, inactive ones included, receives the pick label.
                    itemTexts[0].text = pickerCard.Picks[index];
                }

                yPosition += 130f;
                index++;
            }

            xPosition += 323f;
            yPosition = yOrigin;

        }
    }

    /// <summary>
    /// Toggles an item. For example, tapping item 4 twice adds then removes a part success, and
    /// leaves selectedIndexes as it was. When the ninth success is reached, the turn ends at once.
    /// </summary>
    public void SelectItem(CategoryItemController categoryItemController)
    {
        if (!canSelect)
        {
            return;
        }

        int index = categoryItemController.ItemIndex;

        if (!categoryItemController.IsSelected)
        {
            turn.PartSuccess();
            SoundUtil.Instance.PlaySound(audioSource, "cling");
            categoryItemController.Select();
            
            if (turn.SuccessfulParts >= 9)
            {
                ExpireTime();
            }
            
            selectedIndexes.Add(index);
        }
        else
        {
            turn.UndoPartSuccess();
            categoryItemController.Deselect();
            selectedIndexes.Remove(index);
        }
    }

    /// <summary>
    /// Same as the base results transition, except that it sets canSelect to false directly.
    /// </summary>
    void OnGUI()
    {
        PlaySounds();
        
        if (remainingTime > 0)
        {
            timer.text = string.Format("{0}", remainingTime);
            score.text = turn.RawScore.ToString();
        }
        else if (!isResultsShown)
        {
            isResultsShown = true;
            StartCoroutine(PlayEndCommentary(DELAY_BEFORE_COMMENTARY));

            UpdateResultsPanel();
            SetVisiblePanel(PANEL_RESULTS);
            canSelect = false;
        }
    }

    public override void DisableTask()
    {
        canSelect = false;
    }

    public override void EnableTask()
    {
        canSelect = true;
    }
}
