/*
 * Retry panel: the button asks the GameInterface stored by Setup to revalidate the license, then
 * destroys the panel.
 */
using UnityEngine;

public class AccessDeniedInterface : MonoBehaviour {
	
	private GameInterface gameInterface;
	
	public void Setup(GameInterface gameInterface)
	{
		this.gameInterface = gameInterface;
	}
	
	public void OnRetryPressed()
	{
		gameInterface.RetryLicenseValidation();
		Destroy(gameObject);
	}
}
