/*
 * Runs a memory-matching turn. Start lays out a 6-by-4 grid of tiles whose sprites come in
 * shuffled pairs and then opens input. SelectTile collects two flipped tiles and locks input.
 * WaitToCheckMatch compares the pair, scores it and clears the flipped list. WaitToSelect then
 * either ends the turn once every pair is found, or reopens input and, after every third check,
 * swaps two random unmatched tiles. The canSelect flag is shared by this chain and by
 * EnableTask/DisableTask, so clicks are ignored while a pair is being resolved.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class MemoryTurnController : BaseTurnController
{
	/// <summary>
	/// WaitToSelect swaps when attemptCount is a multiple of this, for example after the 3rd, 6th
	/// and 9th pair checked.
	/// </summary>
	private const int ATTEMPTS_BEFORE_SWAP = 3;
	protected const int NUM_TILE_ROWS = 4;			// UI rows
	protected const int NUM_TILE_COLUMNS = 6;		// UI columns
	public GameObject tile;
	public RectTransform tileParent;
	/// <summary>
	/// Twelve paths, exactly enough for the 12 pairs a 4x6 grid needs; GetSelectedSprites shuffles
	/// this list and takes pairs from its first entries.
	/// </summary>
	private static List<string> availableResources;
	
	protected FaceOffCardListIt pickerCard;
	protected List<GameObject> memoryTiles = new List<GameObject>();
	protected List<MemoryTileController> flippedTiles = new List<MemoryTileController>();
	protected bool canSelect;
	
	/// <summary>
	/// Counts finished pair checks, matched or not, and drives the periodic swap in WaitToSelect.
	/// </summary>
	private int attemptCount;
	
	static MemoryTurnController()
	{
		List<string> resources = new List<string>();
		resources.Add ("Sprites/Memory/arrow_heart");
		resources.Add ("Sprites/Memory/asteroid");
		resources.Add ("Sprites/Memory/astronaut");
		resources.Add ("Sprites/Memory/black_hole");
		resources.Add ("Sprites/Memory/bomb");
		resources.Add ("Sprites/Memory/crown");
		resources.Add ("Sprites/Memory/cup_cake");
		resources.Add ("Sprites/Memory/diamond");
		resources.Add ("Sprites/Memory/football");
		resources.Add ("Sprites/Memory/glasses");
		resources.Add ("Sprites/Memory/heart");
		resources.Add ("Sprites/Memory/spartan");
		availableResources = resources;
	}

	protected override void Start()
	{
		base.Start ();
		
		PlaceCards ();
		canSelect = true;
	}
	
	protected void PlaceCards()
	{
		// Tiles step up 143 per row and right 164 per column, so the six columns span x -410 to
		// 410 and the four rows span y -285 to 144.
		float x = -410;
		float firstRowY = -285;
		float y = firstRowY;
		int slotIndex = 0;
		
		// 24 paths are consumed in order through slotIndex, so tile k, filled column by column,
		// gets tileSprites[k].
		List<string> tileSprites = GetSelectedSprites(NUM_TILE_ROWS*NUM_TILE_COLUMNS);
		
		for (int i = 0; i < NUM_TILE_COLUMNS; i++)
		{
			// create a new column of tiles
			for (int j = 0; j < NUM_TILE_ROWS; j++)
			{
				Vector3 position = new Vector3(0, 0, 0);
				Quaternion rotation = Quaternion.identity;
				GameObject tileObject = (GameObject)Instantiate(tile, position, rotation);
				RectTransform tileRect = tileObject.GetComponent<RectTransform>();
				// The parent is set before localScale and localPosition so both are measured
				// relative to tileParent.
				tileRect.SetParent(this.tileParent);
				tileRect.localScale = Vector3.one;
				tileRect.localPosition = new Vector3(x, y, 0);
				tileObject.GetComponent<MemoryTileController>().taskController = this;
				tileObject.GetComponent<MemoryTileController>().SetSpriteResource( tileSprites[slotIndex] );
				memoryTiles.Add (tileObject);
				
				y += 143;
				slotIndex++;
			}
			
			x += 164; // width of the tile, plus some padding
			y = firstRowY;
		}
	}
	
	public void SwapTwoTiles()
	{
		// memoryTiles loses matched tiles in WaitToCheckMatch, so only unmatched tiles can be
		// picked; the two picks are independent.
		GameObject firstTile = memoryTiles[Random.Range(0, memoryTiles.Count)];
		GameObject secondTile = memoryTiles[Random.Range(0, memoryTiles.Count)];
	
		// just in the unlikely event we get the same tile randomly selected.
		if (firstTile == secondTile)
		{
			Debug.Log ("skipping swap.  same tile selected twice");
			return;
		}
		
		SoundUtil.Instance.PlayCommentary(audioSource, "evil_game");
		
	
		// get the tile coordinates and move to the opposite position
		Vector3 firstPos = firstTile.transform.position;
		Vector3 secondPos = secondTile.transform.position;
		
		firstTile.GetComponent<MemoryTileController>().MoveTile( secondPos, 1, false );
		secondTile.GetComponent<MemoryTileController>().MoveTile( firstPos, 1, false );
		
	}
				
	public List<string> GetSelectedSprites(int totalTiles)
	{
		// Integer division: 24 tiles give 12 pairs. totalTiles must not exceed twice the count of
		// availableResources.
		int numPairs = totalTiles / 2;
		List<string> selected = new List<string>();

		NumberUtility.Shuffle<string>(availableResources);

		for (int i = 0; i < numPairs; i++)
		{
			for (int j = 0; j < 2; j++)
				selected.Add(availableResources[i]);
		}

		// The second shuffle scatters the pairs; without it each pair would sit in adjacent slots.
		NumberUtility.Shuffle<string>(selected);
		return selected;
	}
	
	public void SelectTile(MemoryTileController tileController)
	{
		Debug.Log ("SelectTile: isFlipped: " + tileController.IsFlipped);
		if (!canSelect)
			return;

		// A third tile or a re-click on an already flipped tile is ignored, so one tile can't be
		// both halves of a pair.
		if (flippedTiles.Count < 2 && !flippedTiles.Contains(tileController))
		{
			tileController.FlipTile();
			flippedTiles.Add(tileController);
		}
		
		if (flippedTiles.Count == 2)
		{
			// Input stays locked until WaitToSelect reopens it; the 0.35 s wait lets the second
			// flip be seen.
			canSelect = false;
			StartCoroutine( WaitToCheckMatch(0.35f) );
		}
	}
	

	
	public IEnumerator WaitToSelect(float time)
	{
		yield return new WaitForSeconds(time);
		
		// With 12 pairs found the turn ends and canSelect stays false.
		if (turn.SuccessfulParts >= (NUM_TILE_ROWS*NUM_TILE_COLUMNS)/2)
		{
			ExpireTime();
		}
		else
		{
			canSelect = true;
		
			if (attemptCount % ATTEMPTS_BEFORE_SWAP == 0)
			{
				SwapTwoTiles();		
			}
		}
	}
	
	public IEnumerator WaitToCheckMatch(float time)
	{
		yield return new WaitForSeconds(time);
	
		float delay = 0.0f;
		
		// it's a match
		if(flippedTiles[0].DoesSpriteMatch(flippedTiles[1]))
		{
			flippedTiles[0].MatchedTile();
			flippedTiles[1].MatchedTile();
			// Matched tiles leave memoryTiles so SwapTwoTiles can't move them.
			memoryTiles.Remove(flippedTiles[0].gameObject);
			memoryTiles.Remove(flippedTiles[1].gameObject);
			turn.PartSuccess();
			delay = 1;
		}
		// not match
		else
		{
			// The extra wait keeps a mismatched pair visible for 0.7 s in total before it flips
			// back.
			yield return new WaitForSeconds(0.35f);
			turn.PartFail();
			flippedTiles[0].FlipTileBack();
			flippedTiles[1].FlipTileBack();
			delay = 0.5f;
		}
	
		// Counted for matches and misses alike.
		attemptCount++;
		
		// Cleared before WaitToSelect so the next SelectTile starts with an empty pair.
		flippedTiles.Clear();
		
		StartCoroutine( WaitToSelect(delay) );
	}
	
	protected override void UpdateResultsPanel()
	{
		resultsScore.text = turn.TotalScore.ToString();
		inGameHeaderGameIcon.gameObject.SetActive(false);
		inGameHeaderTeamName.text = string.Format("{0} your time is up!", turn.ActionTeam.Name);
		
		if (turn.TotalScore == 1) resultsScoreLabel.text = "Point!";
		
		string resultsSummaryString;
		
		if (turn.SuccessfulParts == 1)
			resultsSummaryString = string.Format("You made {0} match!", turn.SuccessfulParts);
		else
			resultsSummaryString = string.Format("You made {0} matches!", turn.SuccessfulParts);
		resultsSummary.text = resultsSummaryString;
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
