/*
 * Runs a timed shape-drawing turn. In SelectShape the player toggles shapes from fifteen options;
 * once three are picked the other toggles are disabled and the continue button unlocks.
 * SetToolboxShapes then puts each chosen shape on the pad twice, once white and once black, and
 * starts the task. ToolboxShapeSelected maps a toolbox slot back to its chosen shape and colour.
 * OnGUI repeats the base timed loop and, when time runs out, also hides the toolbox and locks the
 * pad.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class ShapeTurnController : TimedTurnController 
{
	/// <summary>
	/// The number of picks, and also the offset from the white slots 0-2 to the black slots 3-5 in
	/// ToolboxShapeSelected.
	/// </summary>
	private const int NUM_ALLOWED_SHAPES = 3;
	
	public GameObject toolBox;
	
	public ShapePadController shapePadController;
	
	public Button shapeSelectContinue;
	public Toggle shape0;
	public Toggle shape1;
	public Toggle shape2;
	public Toggle shape3;
	public Toggle shape4;
	public Toggle shape5;
	public Toggle shape6;
	public Toggle shape7;
	public Toggle shape8;
	public Toggle shape9;
	public Toggle shape10;
	public Toggle shape11;
	public Toggle shape12;
	public Toggle shape13;
	public Toggle shape14;
	public GameObject toolboxShape0;
	public GameObject toolboxShape1;
	public GameObject toolboxShape2;
	public GameObject toolboxShape0b;
	public GameObject toolboxShape1b;
	public GameObject toolboxShape2b;
	protected List<Toggle> shapeToggles;
	protected List<int> selectedShapeIndexes;
	/// <summary>
	/// Colour per toolbox slot: slots 0-2 white, slots 3-5 black.
	/// </summary>
	protected List<Color> shapeColor;
	private ButtonAnimation selectShapeButtonAnimation;
	
	/// <summary>
	/// Fifteen paths, the same count as shapeToggles, looked up by index in GetSprite.
	/// </summary>
	private static List<string> imageResources;

	public ShapeTurnController()
	{
		selectedShapeIndexes = new List<int>();
		List<Color> colors = new List<Color>();
		colors.Add( Color.white );
		colors.Add( Color.white );
		colors.Add( Color.white );
		colors.Add( Color.black );
		colors.Add( Color.black );
		colors.Add( Color.black );
		shapeColor = colors;
	}
	
	static ShapeTurnController()
	{
		List<string> images = new List<string>();
		images.Add ("Sprites/Tangram/trapezoid");
		images.Add ("Sprites/Tangram/circle");
		images.Add ("Sprites/Tangram/star");
		images.Add ("Sprites/Tangram/pie");
		images.Add ("Sprites/Tangram/parallelogram");
		images.Add ("Sprites/Tangram/lightning");
		images.Add ("Sprites/Tangram/cloud");
		images.Add ("Sprites/Tangram/fire");
		images.Add ("Sprites/Tangram/triangle");
		images.Add ("Sprites/Tangram/rectangle");
		images.Add ("Sprites/Tangram/horseshoe");
		images.Add ("Sprites/Tangram/square");
		images.Add ("Sprites/Tangram/dialog");
		images.Add ("Sprites/Tangram/wave");
		images.Add ("Sprites/Tangram/diamond");
		imageResources = images;
	}

	protected override void Start()
	{
		base.Start ();
		// List position gives each toggle its index, which is the shapeIndex that SelectShape
		// stores.
		shapeToggles = new List<Toggle>{ shape0, shape1, shape2, shape3, shape4, shape5, 
										 shape6, shape7, shape8, shape9, shape10, shape11, 
										 shape12, shape13, shape14 };
		shapeSelectContinue.interactable = false;
		selectShapeButtonAnimation = shapeSelectContinue.gameObject.GetComponent<ButtonAnimation>();
	}
	
	void OnGUI()
	{
		PlaySounds();
		if (remainingTime > 0)
		{
			timer.text = string.Format("{0}", remainingTime);
			score.text = turn.GetCurrentTimedScore(remainingTime).ToString();
		}
		else
		{
			// isResultsShown makes the end-of-turn block run once, even though OnGUI keeps firing.
			if (isResultsShown == false)
			{
				isResultsShown = true;

				StartCoroutine( PlayEndCommentary(DELAY_BEFORE_COMMENTARY) );

				if (drawingPad != null) drawingPad.Enabled = false;
				
				// The screenshot is taken before UpdateResultsPanel hides the drawing lines and
				// before the toolbox is hidden.
				SaveResultScreenshot();
				UpdateResultsPanel();
				toolBox.SetActive(false);
				shapePadController.SetCanDraw(false);
				
				SetVisiblePanel(PANEL_RESULTS);
			}
		}
	}
	
	public override void DisableTask()
	{
		if (shapePadController != null) shapePadController.SetCanDraw(false);
		if (drawingPad != null) drawingPad.Enabled = false;
	}
	
	public override void EnableTask()
	{
		if (shapePadController != null) shapePadController.SetCanDraw(true);
		if (drawingPad != null) drawingPad.Enabled = true;
	}
	
	public void SelectShape (int shapeIndex)
	{
		// Selecting an index a second time deselects it.
		if (selectedShapeIndexes.Contains(shapeIndex))
		{
			selectedShapeIndexes.Remove(shapeIndex);
		}
		else
		{
			selectedShapeIndexes.Add(shapeIndex);
		}
		
		// At three picks every toggle outside the selection is disabled; below three all toggles
		// are enabled again.
		if (selectedShapeIndexes.Count >= NUM_ALLOWED_SHAPES)
		{
			for(int i = 0; i < shapeToggles.Count; i++)
			{
				if (!selectedShapeIndexes.Contains(i))
					shapeToggles[i].enabled = false;
			}
			shapeSelectContinue.interactable = true;
			selectShapeButtonAnimation.SetEnabledColors(true);
		}
		else
		{
			for(int i = 0; i < shapeToggles.Count; i++)
			{
				shapeToggles[i].enabled = true;
			}

			shapeSelectContinue.interactable = false;
			selectShapeButtonAnimation.SetEnabledColors(false);
		}
	}
	
	public void ToolboxShapeSelected(int toolboxIndex)
	{
		// Slots 0-2 map to themselves and 3-5 to 0-2; for example slot 4 gives
		// selectedShapeIndexes[1] with black shapeColor[4]. Three picks must exist.
		int selectedShapeIndex = toolboxIndex > 2 ? toolboxIndex - NUM_ALLOWED_SHAPES : toolboxIndex;
		Debug.Log ( string.Format("ToolboxShapeSelected: toolboxIndex: {0} selectedShapeIndex: {1}", toolboxIndex, selectedShapeIndexes[selectedShapeIndex]));
		shapePadController.AddNewShapeFromIndex( selectedShapeIndexes[selectedShapeIndex], shapeColor[toolboxIndex] );
		
	}
	
	public void SetToolboxShapes()
	{
		//set the visible toolbox shapes
		
		shapePadController.AddNewToolFromIndex(selectedShapeIndexes[0], shapeColor[0], toolboxShape0.transform.position);
		shapePadController.AddNewToolFromIndex(selectedShapeIndexes[1], shapeColor[1], toolboxShape1.transform.position);
		shapePadController.AddNewToolFromIndex(selectedShapeIndexes[2], shapeColor[2], toolboxShape2.transform.position);
		shapePadController.AddNewToolFromIndex(selectedShapeIndexes[0], shapeColor[3], toolboxShape0b.transform.position);
		shapePadController.AddNewToolFromIndex(selectedShapeIndexes[1], shapeColor[4], toolboxShape1b.transform.position);
		shapePadController.AddNewToolFromIndex(selectedShapeIndexes[2], shapeColor[5], toolboxShape2b.transform.position);
		
		// The base StartTask hides the setup panels, including the shape-selection panel, and
		// shows the drawing lines.
		StartTask();
	}
	
	public Sprite GetSprite(int imageIndex)
	{
		return Resources.Load<Sprite>(imageResources[imageIndex]);
	}
}
