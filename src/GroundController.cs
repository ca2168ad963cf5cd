using UnityEngine;

public class GroundController : MonoBehaviour {

	//Names for Tagging
	public const string FIRSTSTEPNAME = "firststep";
	public const string WALLNAME = "wall";

	//height and width things
	private const float defaultHeight = 2.5f;
	private const float defaultWidth = 2f;
	private const float maxHeight = 3.5f;
	private const float minHeight = 0.5f;
	private const float maxWidth = 3.5f;
	private const float minWidth = 0.5f;
	private const float maxDragHeight = 4f;
	private const float minDragHeight = 0.5f;
	private const float maxDragWidth = 4f;
	private const float minDragWidth = 0.5f;

	//increase between steps
	private const float stepHeight = 15f;
	//number of steps
	private const int stepNumber = 15;
	private const int stepNumberAtStart = 10;

	private Color lineRendererColor = Color.cyan;
	private float lineWidth = 0.1f;

	//the prefab for the steps
	public GameObject stairPrefab;

	//controller for other parts of the game
	private SlinkyController3 slinkyController;
	private GameController gameController;
	private UIController uiController;

	private Color greenStart;
	private Color greenEnd;
	private Color redStart;
	private Color redEnd;

	//array with all steps in it
	private Step[] steps;
	private int stepCounter;
	//the wall left of the first step, kept outside steps
	private GameObject wall;

	//to draw the frames
	private LineRenderer[] lineRenderers;

	//has initialization been done
	private bool initialized;

	void Awake () {
		uiController = GetComponent<UIController> ();
		//initialize the step array
		this.steps = new Step[stepNumber];
		this.slinkyController = GameObject.FindGameObjectWithTag ("GameController").GetComponent<SlinkyController3>();
		gameController = GameObject.FindGameObjectWithTag ("GameController").GetComponent<GameController>();
		lineRenderers = GetComponentsInChildren<LineRenderer> ();
		foreach(LineRenderer ren in lineRenderers) {
			ren.SetColors (lineRendererColor, lineRendererColor);
		}
	}

	/**
	 * call this to reset the ground when a new game is started
	 */
	public void reset() {
		this.initialized = false;
		for (int i = 0; i < steps.Length; i++) {
			Step oldStep = steps [i];
			if (oldStep != null) {
				Destroy (oldStep.gameObject);
			}
		}
		Destroy (wall);
		steps = new Step[stepNumber];
		stepCounter = 0;
	}
	/**
	 * call this if the game is started
	 */
	public void InitializeGround () {
		this.initialized = true;
		this.stepCounter = 0;

		//initialize all steps

		while (stepCounter < stepNumberAtStart) {
			// Starting steps fill indices 5 to 14; indices 0 to 4 stay null until updateStair
			// shifts the array, which is why later loops check for null.
			int index = 5+stepCounter;
			float width = defaultWidth;
			float height = stepHeight;
			float posX = stepCounter*2;
			// Each starting step sits 2 units right and 2.5 units lower than the previous one.
			float posY = -stepCounter*defaultHeight;
	

			//add gameobject at position
			GameObject go = Instantiate (stairPrefab, new Vector3(posX,posY,0), Quaternion.identity);

			//initialize StairStep and set variables in the object
			Step stairStep = go.GetComponent<Step> ();
			stairStep.go = go;
			stairStep.go.transform.localScale = new Vector3 (width, height, 1);

			stairStep.index = index;
			stairStep.width = width;
			stairStep.height = height;
			stairStep.posX = posX;
			stairStep.posY = posY;
			//add to array
			steps [stairStep.index] = stairStep;
			//special at the start: first stairStep is a wall and set Slinky on top
			if (stepCounter == 0) {

				// Only the first step gets the wall to its left, flush with its left edge: wall
				// center x is step left edge minus half the 10-unit wall width.
				this.slinkyController.setGround (stairStep.go);
				stairStep.go.name = FIRSTSTEPNAME;
				//create the Wall
				float wallWidth = 10f;
				float wallHeight = 30;
				float wallX = stairStep.go.transform.position.x - (stairStep.go.transform.localScale.x/2);
				float wallPosX = wallX - (wallWidth/2);
				//// same position as the step + new height and width
				GameObject wallgo = Instantiate (stairPrefab, new Vector3(wallPosX,stairStep.posY,0), Quaternion.identity);

				//initialize StairStep and set variables in the object
				Step wallstep = wallgo.GetComponent<Step> ();

				wallstep.go = wallgo;

				wallstep.width = wallWidth;
				wallstep.height = wallHeight;
				wallstep.posX = wallPosX;
				wallstep.posY = stairStep.posY;

				wallstep.go = wallstep.gameObject;
				wallstep.go.transform.localScale = new Vector3 (wallstep.width, wallstep.height, 1);

				// The wall is not stored in steps; reset destroys it through wall.
				wallstep.go.name = WALLNAME;
				wall = wallgo;
			}

			this.stepCounter++;
		}
	}
	void Update () {		
		//if all are initialized
		if(initialized) {
			//get the position of the slinky
			Vector3 slinkyPosition = slinkyController.getAverageSlinkyPosition();
			//hardcoded stuff
			int posAfterRealStep = 6;
			//if the average x position is greater as some specific value, add a new one
			if(slinkyPosition.x > steps[posAfterRealStep].posX) {
				updateStair();
			}
		}
		if (!uiController.getPanelOpen ()) {
			getMouse ();
		}
	}
	Step clickedStep;
	Vector3 lastPos;
	void getMouse() {
		if (Input.GetMouseButtonDown (0)) {
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			RaycastHit2D hit = Physics2D.GetRayIntersection(ray,Mathf.Infinity);
			// The wall and the first step are named specially so they can never be dragged.
			if (hit.collider != null && hit.transform.tag == "Step" && hit.transform.name != WALLNAME && hit.transform.name != FIRSTSTEPNAME) {
				clickedStep = hit.transform.gameObject.GetComponent<Step> ();
				lastPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			}
		}
		if (Input.GetMouseButtonUp (0)) {
			drawLines (null);
			clickedStep = null;
		}
		if (Input.GetMouseButton (0) && clickedStep != null) {
			// A step that was landed on or marked failed is locked; dragging ends immediately.
			if(clickedStep.slinkyLanded) {
				clickedStep = null;
				return;
			}
			Vector3 currentPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			Vector3 movement = currentPos - lastPos;

			//update width of step 
			clickedStep.width += movement.x;

			//check the new width for boundaries
			if (clickedStep.width > maxDragWidth) {
				// The drag movement is reduced by the overshoot so the position and later steps
				// move only as much as the width actually changed.
				movement.x -= (clickedStep.width - maxDragWidth);
				clickedStep.width = maxDragWidth;
			} 
			if (clickedStep.width < minDragWidth) {
				movement.x -= (clickedStep.width - minDragWidth);
				clickedStep.width = minDragWidth;
			}

			//update position with new width
			clickedStep.posX += movement.x/2;

			//update height of step 
			clickedStep.height += movement.y;

			//update position with new height
			clickedStep.posY += movement.y/2;

			//check the new height for boundaries (according to birth height of step)
			float upEdgeOfCurrentStep = clickedStep.posY + clickedStep.height/2;
			// The top edge is kept between 0.5 and 4 units below the previous step's top edge.
			// This needs index-1 to hold a step, which the first step's drag lock and the shifting
			// keep true for draggable steps.
			float upEdgeOfBaseStep = steps [clickedStep.index-1].posY + steps [clickedStep.index-1].height/2;
			float delta = 0;
			if (upEdgeOfCurrentStep > upEdgeOfBaseStep - minDragHeight) {
				delta = upEdgeOfCurrentStep - (upEdgeOfBaseStep - minDragHeight);
			} 
			else if (upEdgeOfCurrentStep < upEdgeOfBaseStep - maxDragHeight) {
				delta = upEdgeOfCurrentStep - (upEdgeOfBaseStep - maxDragHeight);
			}
			clickedStep.height -= delta;
			clickedStep.posY -= delta/2;
			// Movement is corrected by the clamp so following steps stay aligned with the clamped
			// top edge.
			movement.y -= delta;

			//need current position coordinates to update the rest
			Vector3 old = clickedStep.transform.position;

			//set the new height and width
			clickedStep.transform.localScale = new Vector3(clickedStep.width,clickedStep.height,1);
			//update position
			clickedStep.transform.position = new Vector3 (clickedStep.posX, clickedStep.posY, 0);

			int i = clickedStep.index;
			///update all other steps
			for(int j = (i+1); j<steps.Length; j++) {
				Step goingToUpdate = steps [j];
				goingToUpdate.posX += movement.x;
				goingToUpdate.posY += movement.y;
				goingToUpdate.transform.position = new Vector3 (goingToUpdate.posX, goingToUpdate.posY, 0);
			}
			lastPos = currentPos;
		}
	}

	/**
	 * is called if a step is touched and changes its color to light green
	 * parameter: index of the touched step
	 */
	public bool touchedStep(int index) {
		bool brokenCombo = false;

		steps [index].setColorSuccess();
		steps [index].slinkyLanded = true;
		for(int i = index-1; i>=0; i--) {
			if (steps [i] != null) {
				// Any earlier step the toy skipped counts as failed and breaks the combo; the
				// first step is exempt because the toy starts on it.
				if (!steps [i].slinkyLanded && steps [i].name != FIRSTSTEPNAME) {
					brokenCombo = true;
					steps [i].setColorFailed ();
					steps [i].slinkyLanded = true;
				}
			}
		}
		return brokenCombo;
	}

	/**
	 * is called if slinky landed on top of an step; updates the stair by adding a new step
	 */
	private void updateStair() {
		//deactivate moving slinky
		slinkyController.setSlinkyControl(false);

		//update the other ones: Shift every value
		//index needs to be corrected


		for (int i = 0; i < this.steps.Length; i++) {
			if (i == 0) {
				if (steps [i] != null) {
					// Only the GameObject is destroyed here; the slot is overwritten by the shift
					// right after.
					Destroy (steps [i].go);
				}
			} else {
				Step temp = steps [i];
				if (temp != null) {
					temp.index = i - 1;
					// Slot 14 keeps its old reference after the shift and is overwritten by the
					// new step below.
					steps [i - 1] = temp;
				}
			}
		}




		int index = steps.Length - 1;
		float width = Random.Range(minWidth, maxWidth);
		float height = stepHeight;

		float cheight = Random.Range(minHeight, maxHeight);
		// The new step starts at the right edge of the previous one and 0.5 to 3.5 units below its
		// center, with a random width between 0.5 and 3.5.
		Step cstep = steps [steps.Length - 2];
		float cbeginX = cstep.go.transform.position.x + (cstep.go.transform.lossyScale.x / 2);
		float cheightPos = cstep.go.transform.position.y;
		float posX = cbeginX + (width / 2);
		float posY = cheightPos - cheight;

		GameObject go = Instantiate (stairPrefab, new Vector3(posX,posY,0), Quaternion.identity);
		Step stairStep = go.GetComponent<Step> ();
		stairStep.go = go;
		stairStep.go.transform.localScale = new Vector3 (width, height, 1);
		stairStep.index = index;
		stairStep.width = width;
		stairStep.height = height;
		stairStep.posX = posX;
		stairStep.posY = posY;
		this.steps [stairStep.index] = stairStep;
		stepCounter++;
	}

	void drawLines(Step s) {
		if (s == null || s.slinkyLanded == true) {
			foreach (LineRenderer el in lineRenderers)
				el.SetWidth (0, 0);
		} else {
			float left = s.transform.position.x - s.transform.localScale.x / 2;
			float right = s.transform.position.x +  s.transform.localScale.x / 2;
			float up = s.transform.position.y +  s.transform.localScale.y / 2;
			float bottom = s.transform.position.y - s.transform.localScale.y / 2;
			// The outline is drawn slightly in front of the step along z so it is not hidden by
			// it.
			float z = s.transform.position.z - 0.01f;
			//order to draw
			//left, upper, right

			Vector3 upper_left = new Vector3 (left, up, z);
			Vector3 upper_right = new Vector3 (right, up, z);
			Vector3 bottom_left = new Vector3 (left, bottom, z);
			Vector3 bottom_right = new Vector3 (right, bottom, z);

			// left line
			lineRenderers[0].SetWidth (lineWidth, lineWidth);
			lineRenderers [0].SetPosition (0, bottom_left);
			lineRenderers [0].SetPosition (1, upper_left);
			// upper
			lineRenderers[1].SetWidth (lineWidth, lineWidth);

			Vector3 startWidth = upper_left;
			// The top line is extended by half the line width on each side so its ends cover the
			// corners of the side lines.
			startWidth.x -= lineWidth / 2;
			Vector3 secondStartWidth = upper_right;
			secondStartWidth.x += lineWidth / 2;

			lineRenderers [1].SetPosition (0, startWidth);
			lineRenderers [1].SetPosition (1, secondStartWidth);
			// right
			lineRenderers[2].SetWidth (lineWidth, lineWidth);
			lineRenderers [2].SetPosition (0, upper_right);
			lineRenderers [2].SetPosition (1, bottom_right);
		}
	}

	void LateUpdate() {
		drawLines (clickedStep);
	}
}

class StairStep {
	public GameObject go;
	public int index;
	public float width, height;
	public float posX, posY;
}
