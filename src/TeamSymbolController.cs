using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Symbol toggle: turning it on recolors the image and sends symbolIndex to the SetupTeamInterface;
/// turning it off only recolors.
/// </summary>
public class TeamSymbolController : MonoBehaviour {
	
	public Image symbolImage;
	public int symbolIndex;
	public SetupTeamInterface teamInterface;
	private Color SELECTED_COLOR = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	private Color UNSELECTED_COLOR = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	private Toggle thisToggle;
	
	void Awake()
	{
		// Expects a Toggle on the same GameObject, which OnValueChanged reads.
		thisToggle = gameObject.GetComponent<Toggle>();
	}
	
	public void OnValueChanged()
	{
		if (thisToggle.isOn)
		{
			symbolImage.color = SELECTED_COLOR;
			teamInterface.SetSymbol(symbolIndex);
		}
		else
		{
			symbolImage.color = UNSELECTED_COLOR;
		}
	}
}
