/*
 * Toggle for one round-count option. Turning it on recolors its label and passes numberOfRounds to
 * the game setup interface, while turning it off only recolors the label.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoundSelectionController : MonoBehaviour {
    public Text roundText;
    public int numberOfRounds;
    public CreateGameInterface createGameInterface;
    private Toggle thisToggle;

    private Color SELECTED_COLOR = new Color(1f, 1f, 1f, 1f);
    private Color UNSELECTED_COLOR = new Color(1f, 1f, 1f, 1f);

    void Awake()
    {
        // Cached in Awake because OnValueChanged reads its isOn state.
        thisToggle = gameObject.GetComponent<Toggle>();
    }

    public void OnValueChanged()
    {
        Debug.Log("RoundSelectionController.OnValueChanged: " + thisToggle.isOn);
        if(thisToggle.isOn)
        {
            roundText.color = SELECTED_COLOR;
            createGameInterface.SetNumberOfRounds(numberOfRounds);
        }
        else
        {
            roundText.color = UNSELECTED_COLOR;
        }
    }
}
