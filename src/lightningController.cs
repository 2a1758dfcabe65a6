/*
 * Flashes the Animator at random: each loop waits 0.2 to 4 s, then triggers "flash" at a random
 * speed of 1 to 2 and asks the GameInterface to play its sizzle.
 */
using UnityEngine;
using System.Collections;

public class lightningController : MonoBehaviour {
	
	private const float MIN_INTERVAL = 0.2f;
	private const float MAX_INTERVAL = 4.0f;	

	private const float MIN_SPEED = 1.0f;
	private const float MAX_SPEED = 2.0f;


	public GameInterface gameInterface;
	private bool isRunning;
	private Animator animator;

	// Use this for initialization
	void Start () 
	{
		animator = GetComponent<Animator>();
		isRunning = true;
		StartCoroutine(FlashLightning());
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	void OnDestroy()
	{
		isRunning = false;
	}
	
	public IEnumerator FlashLightning()
	{
		while (isRunning)
		{
			float delay = Random.Range(MIN_INTERVAL, MAX_INTERVAL);
			float flashSpeed = Random.Range(MIN_SPEED, MAX_SPEED);
			yield return new WaitForSeconds(delay);
			
			// Checked again after the wait, so a cleared isRunning stops the loop before another
			// flash.
			if (!isRunning)
			{
				yield break;
			}
			
			animator.SetFloat("Speed", flashSpeed);
			animator.SetTrigger("flash");
			gameInterface.PlaySizzle();
		}
	}
}
