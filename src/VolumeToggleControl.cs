/*
 * Swaps the icon between volume-on and volume-off sprites as the Toggle on this object changes,
 * loading the sprite from Resources on each change.
 */
using UnityEngine;
using UnityEngine.UI;

public class VolumeToggleControl : MonoBehaviour {
	
	private const string VOLUME_ON = "Sprites/Icons/UI_icons/volume_on";
	private const string VOLUME_OFF = "Sprites/Icons/UI_icons/volume_off";
	
	public Image backgroundImage;

	private Toggle myToggle;
	
	void Awake()
	{
		myToggle = gameObject.GetComponent<Toggle>();
	}
	
	public void OnValueChange()
	{
		if (myToggle.isOn)
		{
			// A path with no sprite makes Resources.Load return null, which clears the image's
			// sprite.
			backgroundImage.sprite =  Resources.Load<Sprite>(VOLUME_ON);
		}
		else
		{
			backgroundImage.sprite =  Resources.Load<Sprite>(VOLUME_OFF);
		}
	}
}
