/*
 * Builds a chain of physics-driven segments joined by spring joints, draws it as a colour-graded
 * zigzag of two-point lines, steers it by mouse drag, keeps the main camera on it and reports when
 * it lands on a step. setSegmentPrefab and setGround must be called before reset, and reset must
 * run before the first Update, because Update and LateUpdate read the segments array that only
 * createSlinky2 fills. Each Update probes below the chain's ends for steps, recentres the camera
 * on the mean segment position and, while control is allowed and no UI panel is open, turns mouse
 * input into forces on the top segment. LateUpdate then redraws every line. Landing on a new step
 * takes control away, which starts the game if it is not running, and reset gives control back.
 */
using UnityEngine;



public class SlinkyController3 : MonoBehaviour {
    /// <summary>
    /// Number of segments created; the colour ramp splits the colour span into segmentNumber + 1
    /// steps, one per line plus one for lastLiner.
    /// </summary>
    const int segmentNumber = 20;
    /// <summary>
    /// Vertical spacing between spawned segments, their y scale and the fallback line width.
    /// </summary>
    const float segmentHeight = 0.1f;
    /// <summary>
    /// Distance between a segment's two line anchors; each anchor lies half of this from the
    /// segment centre along its local x axis.
    /// </summary>
    const float segmentWidth = 1f;

    GameObject segmentPrefab;
    GameObject mainCamera;
    GroundController groundController;
    GameController gameController;
    UIController uiController;

    GameObject ground;

    Color defaultColor = Color.blue;
    Color startColor;
    Color endColor;

    /// <summary>
    /// Extra two-point line, found by tag in Awake, drawn across the last segment and carrying the
    /// final step of the colour ramp.
    /// </summary>
    LineRenderer lastLiner;


    /// <summary>
    /// Length of the downward probes from the end segments in checkGround and from the landing
    /// segment in fixSlinky.
    /// </summary>
    float raycastLength = 0.2f;


    /// <summary>
    /// Ordered chain with slot 0 as the top segment the player drags; fixSlinky may swap entries,
    /// and each Segment.index matches its slot here.
    /// </summary>
    Segment[] segments;
    /// <summary>
    /// Set when a press starts within clickRange of the top segment; a held button applies forces
    /// only while this is set.
    /// </summary>
    bool dragging;
    bool playerCanControl = true;
    /// <summary>
    /// Mean of all segment positions, refreshed by followWithCamera on each Update.
    /// </summary>
    Vector3 averagePosition;

    public void setSegmentPrefab(GameObject newPrefab)
    {
        segmentPrefab = newPrefab;
    }

    public void setGround(GameObject ground)
    {
        this.ground = ground;
    }

    void Awake()
    {
        // Awake only looks up collaborators: the camera by tag, the ground, UI and game
        // controllers on this same GameObject, and the tagged last-line renderer; the chain itself
        // is built later by reset.
        mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
        groundController = this.GetComponent<GroundController>();
        uiController = this.GetComponent<UIController>();
        gameController = this.GetComponent<GameController>();
        lastLiner = GameObject.FindGameObjectWithTag("Slinky_lastlinerenderer").GetComponent<LineRenderer>();
    }

    void Start () {
    }

    public void reset()
    {

        // Destroy is deferred to the end of the frame, so the old segments and the newly created
        // ones briefly coexist within this frame.
        GameObject[] slinkySegments = GameObject.FindGameObjectsWithTag("SlinkySegment");
        for (int i = 0; i < slinkySegments.Length; i++)
        {
            Destroy(slinkySegments[i]);
        }
        segments = null;
        // The ground is reinitialised before createSlinky2, which places the new chain from the
        // ground object's position and scale.
        groundController.InitializeGround();
        createSlinky2();
        playerCanControl = true;
    }

    public void setSlinkyControl(bool state)
    {
        // Turning control off also starts the game when it is not yet running; turning it on
        // leaves the game state alone.
        playerCanControl = state;
        if (!state && !gameController.getGameRunning())
        {
            gameController.startGame();
        }
    }

    void Update () {
        // Step detection and camera follow run every frame, but input is read only while the
        // player has control and no UI panel is open.
        checkGround();
        followWithCamera();
        if (playerCanControl && !uiController.getPanelOpen())
        {
            mouseControl();
        }
    }

    void LateUpdate()
    {
        // Drawing runs in LateUpdate so the line endpoints use the transforms left after every
        // Update of the frame.
        drawSlinky2();
    }

    void checkGround()
    {

        //checks if the slinky has fallen under 0-8cm hit step
        int mask = 256;
        Segment topSegment = segments[0];
        Segment bottomSegment = segments[segments.Length - 1];

        // Mask 256 is the bit for layer 8, so these rays report only colliders on that layer; only
        // the two chain ends are probed.
        RaycastHit2D topHit = Physics2D.Raycast(topSegment.go.transform.position, Vector2.down, raycastLength, mask);
        Step landedStep = null;
        Segment landingSegment = null;
        if (topHit.collider != null)
        {
            landedStep = topHit.transform.gameObject.GetComponent<Step>();
            if (landedStep != null)
            {
                landingSegment = topSegment;
            }
        }

        // The bottom probe runs after the top one, so whenever it hits any collider its result
        // replaces the top probe's, and the bottom segment is chosen when both ends touch a step.
        RaycastHit2D bottomHit = Physics2D.Raycast(bottomSegment.go.transform.position, Vector2.down, raycastLength, mask);
        if (bottomHit.collider != null)
        {
            landedStep = bottomHit.transform.gameObject.GetComponent<Step>();
            if (landedStep != null)
            {
                landingSegment = bottomSegment;
            }
        }

        if (landedStep != null)
        {
            // The step named firststep and steps already flagged slinkyLanded are ignored.
            if (landedStep.go.name != "firststep" && !landedStep.slinkyLanded)
            {
                // fixSlinky may swap the landing segment into another slot of segments before its
                // impact effect plays.
                fixSlinky(landingSegment);
                landingSegment.hitStep();
                // The step index goes to the ground controller, whose result tells scored whether
                // the combo broke.
                bool comboBroken = groundController.touchedStep(landedStep.index);
                // After the game has ended, a landing still untangles and plays the effect but
                // neither removes control nor scores.
                if (!gameController.gameEnded)
                {
                    setSlinkyControl(false);
                    gameController.scored(comboBroken);
                }
            }
        }

    }


    /// <summary>
    /// Looks straight down from the landing segment for another segment on layer 9 (mask 512); when
    /// one is found, the two trade places in segments and in their index fields, and their line
    /// colours are reset to their new slots. Example: a landing segment at slot 0 above segment 5
    /// ends with segments[0] holding the former segment 5 and its line taking colour step 0, while
    /// the landing segment moves to slot 5 with colour step 5. Spring joint connections are not
    /// changed.
    /// </summary>
    void fixSlinky(Segment testSegment)
    {
        //fixing when slinky gets entangled by switching positions in the slinky array
        //but lines remain the same as as certain index.
        int mask = 512;
        // Moving the probing segment to layer 0 takes it out of mask 512, so the ray cannot report
        // the segment it starts from.
        testSegment.go.layer = 0;
        RaycastHit2D entangleHit = Physics2D.Raycast(testSegment.go.transform.position, Vector2.down, raycastLength, mask);
        //SLINKY HIT A NEW SEGMENT DURING FALLING
        if (entangleHit.collider != null)
        {

            Debug.Log("registered entanglement");
            Segment hitSegment = entangleHit.transform.gameObject.GetComponent<Segment>();
            int testSegmentIndex = testSegment.getIndex();
            Debug.Log("index 1: " + testSegmentIndex);
            int hitSegmentIndex = hitSegment.getIndex();
            Debug.Log("index 2: " + hitSegmentIndex);

            // Swapping both array slots and index fields keeps every Segment.index equal to the
            // slot that holds it.
            segments[testSegmentIndex] = hitSegment;
            hitSegment.setIndex(testSegmentIndex);

            segments[hitSegmentIndex] = testSegment;
            testSegment.setIndex(hitSegmentIndex);

            Color totalColorDiff = endColor - startColor;
            // Each line takes the colours of its new index on the ramp of drawSlinky2 and
            // createSlinky2.
            Color newStep = totalColorDiff / (segments.Length + 1);
            // With 20 segments the step is one twenty-first of the span, so slot 5 starts five
            // twenty-firsts of the way from startColor.
            Color newColor1 = startColor + (hitSegmentIndex * newStep);
            Color newColor2 = startColor + (testSegmentIndex * newStep);
            // testSegment now sits at hitSegmentIndex and so takes newColor1, while hitSegment,
            // now at testSegmentIndex, takes newColor2.
            testSegment.GetComponent<LineRenderer>().SetColors(newColor1, newColor1 + newStep);
            hitSegment.lineRenderer.SetColors(newColor2, newColor2 + newStep);
        }
        // Moves the segment back to layer 9 so later probes can find it again.
        testSegment.go.layer = 9;
    }

    void drawSlinky()
    {
        for (int i = 1; i < segments.Length; i++)
        {
            Segment currSegment = segments[i];
            Segment prevSegment = segments[i - 1];

            if (i % 2 == 1)
            {

                Vector3 currAnchor = currSegment.go.transform.position;
                float currAngle = transformAngle(currSegment.go.transform.eulerAngles.z + 90);
                currAnchor += vectorFromAngle(currAngle) * segmentWidth / 2;

                Vector3 prevAnchor = prevSegment.go.transform.position;
                float prevAngle = transformAngle(prevSegment.go.transform.eulerAngles.z - 90);
                prevAnchor += vectorFromAngle(prevAngle) * segmentWidth / 2;

                currSegment.lineRenderer.SetPosition(0, currAnchor);
                currSegment.lineRenderer.SetPosition(1, prevAnchor);


            }
            else
            {
                Vector3 currAnchor = currSegment.go.transform.position;
                float currAngle = currSegment.go.transform.eulerAngles.z - 90;
                currAnchor += vectorFromAngle(currAngle) * segmentWidth / 2;

                Vector3 prevAnchor = prevSegment.go.transform.position;
                float prevAngle = prevSegment.go.transform.eulerAngles.z + 90;
                prevAnchor += vectorFromAngle(prevAngle) * segmentWidth / 2;

                currSegment.lineRenderer.SetPosition(0, currAnchor);
                currSegment.lineRenderer.SetPosition(1, prevAnchor);
            }
        }
    }


    /// <summary>
    /// Positions each segment's line and lastLiner from current transforms; vectorFromAngle(z + 90)
    /// points to a segment's local left end and vectorFromAngle(z - 90) to its right end, each
    /// segmentWidth / 2 from the centre. Example: an unrotated segment at (0, 0) has its left
    /// anchor at (-0.5, 0) and its right anchor at (0.5, 0).
    /// </summary>
    void drawSlinky2()
    {


        for (int i = 0; i < segments.Length; i++)
        {
            if (i == 0)
            {
                // Segment 0 has no predecessor, so its line spans from its own left end to its own
                // right end.
                Segment firstSegment = segments[0];

                Vector3 currAnchor = firstSegment.go.transform.position;
                float currAngle = transformAngle(firstSegment.go.transform.eulerAngles.z + 90);
                currAnchor += vectorFromAngle(currAngle) * segmentWidth / 2;

                Vector3 prevAnchor = firstSegment.go.transform.position;
                float prevAngle = (firstSegment.go.transform.eulerAngles.z - 90);
                prevAnchor += vectorFromAngle(prevAngle) * segmentWidth / 2;

                firstSegment.lineRenderer.SetPosition(0, currAnchor);
                firstSegment.lineRenderer.SetPosition(1, prevAnchor);
            }
            else
            {

                Segment currSegment = segments[i];
                Segment prevSegment = segments[i - 1];

                // Odd slots join their left end to the previous segment's right end, and even
                // slots their right end to the previous left end, so consecutive lines alternate
                // sides and form a zigzag coil.
                if (i % 2 == 1)
                {

                    Vector3 currAnchor = currSegment.go.transform.position;
                    float currAngle = transformAngle(currSegment.go.transform.eulerAngles.z + 90);
                    currAnchor += vectorFromAngle(currAngle) * segmentWidth / 2;

                    Vector3 prevAnchor = prevSegment.go.transform.position;
                    float prevAngle = transformAngle(prevSegment.go.transform.eulerAngles.z - 90);
                    prevAnchor += vectorFromAngle(prevAngle) * segmentWidth / 2;

                    currSegment.lineRenderer.SetPosition(0, currAnchor);
                    currSegment.lineRenderer.SetPosition(1, prevAnchor);


                }
                else
                {
                    Vector3 currAnchor = currSegment.go.transform.position;
                    // No transformAngle is needed here: vectorFromAngle goes through a quaternion,
                    // so an out-of-range angle gives the same direction.
                    float currAngle = currSegment.go.transform.eulerAngles.z - 90;
                    currAnchor += vectorFromAngle(currAngle) * segmentWidth / 2;

                    Vector3 prevAnchor = prevSegment.go.transform.position;
                    float prevAngle = prevSegment.go.transform.eulerAngles.z + 90;
                    prevAnchor += vectorFromAngle(prevAngle) * segmentWidth / 2;

                    currSegment.lineRenderer.SetPosition(0, currAnchor);
                    currSegment.lineRenderer.SetPosition(1, prevAnchor);
                }
            }
        }

        //renew last liner
        Segment lastSegment = segments[segments.Length - 1];

        // lastLiner crosses the last segment from its left end to its right end, so the chain
        // shows one more line than it has segments.
        Vector3 lastAnchor = lastSegment.go.transform.position;
        float llAngle = transformAngle(lastSegment.go.transform.eulerAngles.z + 90);
        lastAnchor += vectorFromAngle(llAngle) * segmentWidth / 2;

        Vector3 last2nd = lastSegment.go.transform.position;
        float last2ndAngle = (lastSegment.go.transform.eulerAngles.z - 90);
        last2nd += vectorFromAngle(last2ndAngle) * segmentWidth / 2;

        lastLiner.SetPosition(0, lastAnchor);
        lastLiner.SetPosition(1, last2nd);

        // While the top segment's updateColor flag is set, the ramp is rebuilt from its colours on
        // every LateUpdate, so changes to segment 0's startColor and endColor show on all lines.
        if (segments[0].updateColor)
        {
            startColor = segments[0].startColor;
            endColor = segments[0].endColor;

            Color totalColorDiff = endColor - startColor;
            Color newStep = totalColorDiff / (segments.Length + 1);

            for (int i = 0; i < segments.Length; i++)
            {
                Color newColor1 = startColor + (i * newStep);
                Color newColor2 = newColor1 + newStep;

                segments[i].lineRenderer.SetColors(newColor1, newColor2);
            }

            // endColor - step is where the last segment's line ends, so lastLiner continues the
            // ramp without a jump.
            Color newColor3 = endColor - newStep;
            Color newColor4 = endColor;
            lastLiner.SetColors(newColor3, newColor4);

        }



    }

    /// <summary>
    /// Starts a drag when the left button goes down within clickRange of the top segment's centre,
    /// ends it on release, and while the button is held pulls the top segment toward the cursor.
    /// </summary>
    void mouseControl()
    {
        // Force scale, multiplied by Time.smoothDeltaTime; at 60 frames per second each pull is
        // about 17500 × 0.0167 ≈ 292 units.
        float velocity = 17500;
        float clickRange = 1f;

        if (Input.GetMouseButtonDown(0))
        {
            Vector3 mousePosFar = Input.mousePosition;
            Vector3 mousePosNear = Camera.main.ScreenToWorldPoint(mousePosFar);
            // The cursor point takes the top segment's z, so the distance below is measured in the
            // x-y plane only.
            Vector3 mousePosPlayer = segments[0].go.transform.position;
            mousePosPlayer.x = mousePosNear.x;
            mousePosPlayer.y = mousePosNear.y;

            Vector3 playerUpAnchor = segments[0].go.transform.position;
            float topSegmentAngle = segments[0].go.transform.eulerAngles.z;

            float distBetweenMouseAndPlayer = (playerUpAnchor - mousePosPlayer).magnitude;

            // Starting a drag also fades the logo out and the score in.
            if (distBetweenMouseAndPlayer < clickRange)
            {
                uiController.fadeOutLogo();
                uiController.fadeInScore();
                dragging = true;
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            dragging = false;
        }

        if (Input.GetMouseButton(0))
        {

            Vector3 mousePosFar = Input.mousePosition;
            Vector3 mousePosNear = Camera.main.ScreenToWorldPoint(mousePosFar);
            Vector3 mousePosPlayer = segments[0].go.transform.position;
            mousePosPlayer.x = mousePosNear.x;
            mousePosPlayer.y = mousePosNear.y;

            Vector3 playerUpAnchor = segments[0].go.transform.position;
            float topSegmentAngle = segments[0].go.transform.eulerAngles.z;


            if (dragging)
            {
                // playerFinger is the top segment's left end, and playerFingerend is its right
                // end, a full segmentWidth further along its local x axis.
                Vector3 playerFinger = playerUpAnchor + vectorFromAngle(topSegmentAngle + 90) * segmentWidth / 2;
                Vector3 playerFingerend = playerFinger + vectorFromAngle(topSegmentAngle - 90) * segmentWidth;
                Vector3 playerToMousePos = mousePosPlayer - playerFinger;
                Vector3 playerToMousePosEnd = mousePosPlayer - playerFingerend;
                int mode = 0;
                if (mode == 0)
                {
                    // Normalising drops the distance to the cursor, so pull strength depends only
                    // on velocity and frame time; when the cursor sits exactly on an end, the zero
                    // vector gives no force.
                    Vector3 playerToMousePosNormalized = playerToMousePos.normalized;
                    Vector3 playerToMousePosNormalizedEnd = playerToMousePosEnd.normalized;

                    Vector3 playerToMousePosVel = playerToMousePosNormalized;
                    Vector3 playerToMousePosVelEnd = playerToMousePosNormalizedEnd;
                    if (playerToMousePosNormalized.magnitude < 1f)
                    {
                        playerToMousePosVel = playerToMousePosNormalized;
                    }
                    if (playerToMousePosNormalizedEnd.magnitude < 1f)
                    {
                        playerToMousePosVelEnd = playerToMousePosNormalizedEnd;
                    }
                    // Both pulls, one aimed from each end toward the cursor, are applied at the
                    // left end, so they both drag the segment and turn it about that point.
                    segments[0].rb.AddForceAtPosition(playerToMousePosVel * velocity * Time.smoothDeltaTime, playerFinger);
                    segments[0].rb.AddForceAtPosition(playerToMousePosVelEnd * velocity * Time.smoothDeltaTime, playerFinger);
                }
                else
                {
                    float playerToMouseAngle = angleFromVector(playerToMousePos);
                    float playerToMouseAngleEnd = angleFromVector(playerToMousePosEnd);
                    float playerVectorAngle = playerToMouseAngle + topSegmentAngle;
                    Vector3 playerVector = vectorFromAngle(playerVectorAngle);
                    Debug.DrawLine(playerFinger, playerFinger + playerVector, Color.red);
                    float playerToMouseForceDirection = transformAngle(playerToMouseAngle - topSegmentAngle);
                    float playerToMouseForceDirectionEnd = transformAngle(playerToMouseAngleEnd - topSegmentAngle);


                    float playerForceDirection = topSegmentAngle + playerToMouseForceDirection;
                    Vector3 playerForceVector = vectorFromAngle(playerForceDirection);
                    Debug.DrawLine(playerFinger, playerFinger + playerForceVector, Color.red);

                    Vector3 playerForceVectorFin = vectorFromAngle(playerToMouseForceDirection) * playerToMousePos.magnitude * velocity * Time.smoothDeltaTime * 50;
                    segments[0].rb.AddForceAtPosition(playerForceVectorFin, playerFinger);

                    Vector3 playerForceVectorFinEnd = vectorFromAngle(playerToMouseForceDirectionEnd) * playerToMousePosEnd.magnitude * velocity * Time.smoothDeltaTime * 50;
                    segments[0].rb.AddForceAtPosition(playerForceVectorFinEnd, playerFingerend);
                }
            }


        }


    }

    /// <summary>
    /// Returns the mean from the latest followWithCamera call rather than computing a new one.
    /// </summary>
    public Vector3 getAverageSlinkyPosition()
    {
        return averagePosition;
    }

    /// <summary>
    /// Averages all segment positions and places the camera 1.5 units to the right of that mean at
    /// the same height, keeping the camera's z.
    /// </summary>
    void followWithCamera()
    {
        float offsetX = 1.5f;
        averagePosition = new Vector3(0, 0, 0);
        for (int i = 0; i < segments.Length; i++)
        {
            Segment tempSegment = segments[i];
            averagePosition += tempSegment.go.transform.position;
        }
        // segments.Length is segmentNumber once createSlinky2 has run, so this never divides by
        // zero.
        averagePosition /= segments.Length;

        Vector3 newCamPosition = mainCamera.transform.position;
        newCamPosition.x = averagePosition.x + offsetX;
        newCamPosition.y = averagePosition.y;

        mainCamera.transform.position = newCamPosition;
    }

    void createSlinky()
    {
        float startY = ground.transform.position.y + (ground.transform.localScale.y / 2) + 2;
        float startX = ground.transform.position.y + (ground.transform.localScale.x / 2) - 0.5f;
        segments = new Segment[segmentNumber];

        startColor = segmentPrefab.GetComponent<Segment>().startColor;
        endColor = segmentPrefab.GetComponent<Segment>().endColor;
        Color totalColorDiff = endColor - startColor;
        Color newStep = totalColorDiff / (segments.Length - 1);

        for (int i = 0; i < segmentNumber; i++)
        {
            GameObject newSegment = Instantiate(segmentPrefab);
            Segment tempSegment = newSegment.GetComponent<Segment>();
            tempSegment.setIndex(i);
            newSegment.transform.position = new Vector3(startX, -i * segmentHeight + startY, 0);
            newSegment.transform.localScale = new Vector3(1, segmentHeight, 1);
            tempSegment.go = newSegment;
            tempSegment.rb = newSegment.GetComponent<Rigidbody2D>();
            tempSegment.lineRenderer = newSegment.GetComponent<LineRenderer>();

            SpringJoint2D[] springJoints = newSegment.GetComponents<SpringJoint2D>();

            if (springJoints.Length == 1)
            {
                tempSegment.sj = newSegment.GetComponent<SpringJoint2D>();

                if (i > 0)
                {
                    Segment prevSegment = segments[i - 1];
                    tempSegment.sj.connectedBody = prevSegment.rb;
                }
                else
                {
                    tempSegment.sj.enabled = false;
                }
            }
            else
            {
                tempSegment.sj = springJoints[0];
                tempSegment.sj2 = springJoints[1];

                if (i > 0)
                {
                    Segment prevSegment = segments[i - 1];
                    tempSegment.sj.connectedBody = prevSegment.rb;
                    tempSegment.sj2.connectedBody = prevSegment.rb;

                    tempSegment.sj.anchor = new Vector2(-0.5f, 0);
                    tempSegment.sj2.anchor = new Vector2(0.5f, 0);
                    tempSegment.sj.connectedAnchor = new Vector2(-0.5f, 0);
                    tempSegment.sj2.connectedAnchor = new Vector2(0.5f, 0);
                }
                else
                {
                    tempSegment.sj.enabled = false;
                    tempSegment.sj2.enabled = false;
                }

            }


            //INVISIBLE SEGMENT
            if (i != 0)
            {
                tempSegment.go.GetComponent<MeshRenderer>().enabled = false;
            }
            else if (i == 0)
            {
                tempSegment.go.GetComponent<MeshRenderer>().material.color = startColor;
            }

            //LINE

            tempSegment.lineRenderer.SetVertexCount(2);
            if (tempSegment.defaultHeight == 0)
            {
                tempSegment.lineRenderer.SetWidth(segmentHeight, segmentHeight);
            }
            else
            {
                tempSegment.lineRenderer.SetWidth(tempSegment.defaultHeight, tempSegment.defaultHeight);
            }

            if (i > 0)
            {
                Color newColor1 = startColor + ((i - 1) * newStep);
                Color newColor2 = newColor1 + newStep;
                tempSegment.lineRenderer.SetColors(newColor1, newColor2);
                tempSegment.lineRenderer.enabled = true;
            }
            else
            {
                tempSegment.lineRenderer.enabled = false;
            }



            segments[i] = tempSegment;
        }

    }

    /// <summary>
    /// Instantiates segmentNumber segments from the prefab, stacks them downward from a point above
    /// the ground, joins each to the one above with two springs, sets each line's width and colour,
    /// and prepares lastLiner. The prefab must carry a Segment, a Rigidbody2D, a LineRenderer, a
    /// MeshRenderer and at least two SpringJoint2D components.
    /// </summary>
    void createSlinky2()
    {

        // The start point is 2 units above the ground centre plus half its y scale, and 0.5 in
        // from its centre plus half its x scale. Example: ground at (0, 0) with scale (10, 1)
        // gives a start of (4.5, 2.5).
        float startY = ground.transform.position.y + (ground.transform.localScale.y / 2) + 2;
        float startX = ground.transform.position.x + (ground.transform.localScale.x / 2) - 0.5f;
        segments = new Segment[segmentNumber];

        startColor = segmentPrefab.GetComponent<Segment>().startColor;
        endColor = segmentPrefab.GetComponent<Segment>().endColor;
        Color totalColorDiff = endColor - startColor;
        Color newStep = totalColorDiff / (segments.Length + 1);

        for (int i = 0; i < segmentNumber; i++)
        {
            GameObject newSegment = Instantiate(segmentPrefab);
            Segment tempSegment = newSegment.GetComponent<Segment>();
            tempSegment.setIndex(i);
            // Each segment sits segmentHeight lower than the one before; with startY 2.5, segment
            // 19 sits at 2.5 - 1.9 = 0.6.
            newSegment.transform.position = new Vector3(startX, -i * segmentHeight + startY, 0);
            newSegment.transform.localScale = new Vector3(1, segmentHeight, 1);
            tempSegment.go = newSegment;
            tempSegment.rb = newSegment.GetComponent<Rigidbody2D>();
            tempSegment.lineRenderer = newSegment.GetComponent<LineRenderer>();

            SpringJoint2D[] springJoints = newSegment.GetComponents<SpringJoint2D>();
            tempSegment.sj = springJoints[0];
            tempSegment.sj2 = springJoints[1];

            // Both springs of segment i attach to segment i - 1, one at each local end (x = -0.5
            // and 0.5, half of segmentWidth), so neighbours stay linked at both ends.
            if (i > 0)
            {
                Segment prevSegment = segments[i - 1];
                tempSegment.sj.connectedBody = prevSegment.rb;
                tempSegment.sj2.connectedBody = prevSegment.rb;

                tempSegment.sj.anchor = new Vector2(-0.5f, 0);
                tempSegment.sj2.anchor = new Vector2(0.5f, 0);
                tempSegment.sj.connectedAnchor = new Vector2(-0.5f, 0);
                tempSegment.sj2.connectedAnchor = new Vector2(0.5f, 0);
            }
            else
            {
                // The top segment has no segment above it, so its springs are disabled; it moves
                // freely and is the one mouseControl pulls.
                tempSegment.sj.enabled = false;
                tempSegment.sj2.enabled = false;
            }



            //INVISIBLE SEGMENT
            tempSegment.go.GetComponent<MeshRenderer>().enabled = false;
            //LINE

            tempSegment.lineRenderer.SetVertexCount(2);
            // Line width falls back to segmentHeight when defaultHeight is 0.
            if (tempSegment.defaultHeight == 0)
            {
                tempSegment.lineRenderer.SetWidth(segmentHeight, segmentHeight);
            }
            else
            {
                tempSegment.lineRenderer.SetWidth(tempSegment.defaultHeight, tempSegment.defaultHeight);
            }


            // Ramp slot i, the same one drawSlinky2 rebuilds while updateColor is set.
            Color newColor1 = startColor + (i * newStep);
            Color newColor2 = newColor1 + newStep;
            tempSegment.lineRenderer.SetColors(newColor1, newColor2);
            tempSegment.lineRenderer.enabled = true;





            segments[i] = tempSegment;
        }

        //last liner
        lastLiner.SetVertexCount(2);
        // lastLiner copies segment 0's line width and material and the last ramp step, so it
        // matches the chain's lines.
        if (segments[0].defaultHeight == 0)
        {
            lastLiner.SetWidth(segmentHeight, segmentHeight);
        }
        else
        {
            lastLiner.SetWidth(segments[0].defaultHeight, segments[0].defaultHeight);
        }

        Color lastLinerStep = endColor - newStep;
        Color lastLinerEnd = endColor;
        lastLiner.SetColors(lastLinerStep, lastLinerEnd);
        lastLiner.enabled = true;
        lastLiner.material = segments[0].GetComponent<LineRenderer>().material;

    }

    /// <summary>
    /// Inverse of vectorFromAngle: returns an angle in [0, 360) measured counterclockwise from up,
    /// so left is 90 and right is 270. Vector2.Angle gives an unsigned 0 to 180, and negating it
    /// for x &gt;= 0 and then adding 360 before wrapping gives the full range. Example: (1, 0)
    /// gives 90 × -1 + 360 = 270; (-1, 0) gives 90 + 360 = 450, wrapped to 90; straight up gives
    /// 360, wrapped to 0.
    /// </summary>
    public static float angleFromVector(Vector3 direction)
    {
        float angle = Vector2.Angle(Vector2.up, direction);
        angle *= -Mathf.Sign(direction.x);
        angle += 360;

        if (angle < 0)
        {
            angle += 360;
        }
        if (angle >= 360)
        {
            angle -= 360;
        }
        return angle;
    }

    /// <summary>
    /// Turns an angle in degrees into a unit direction in the x-y plane, counterclockwise from up:
    /// 0 is (0, 1), 90 is (-1, 0), 180 is (0, -1). ToAngleAxis returns an unsigned angle and an
    /// axis, and multiplying by the axis z restores the sign. Example: -90 gives 90 about (0, 0,
    /// -1), hence -90, so x = -sin(-90°) = 1 and y = 0.
    /// </summary>
    public static Vector3 vectorFromAngle(float angle)
    {
        float axisAngle = 0;
        Vector3 myAxis = new Vector3(0, 0, 0);

        Quaternion myQuat;
        myQuat = Quaternion.Euler(new Vector3(0, 0, angle));
        myQuat.ToAngleAxis(out axisAngle, out myAxis);

        axisAngle *= myAxis.z;

        float x = -Mathf.Sin(axisAngle * Mathf.PI / 180);
        float y = Mathf.Cos(axisAngle * Mathf.PI / 180);
        // A NaN component is replaced with 0 so it does not reach positions or forces.
        if (float.IsNaN(x))
        {
            x = 0f;
        }
        if (float.IsNaN(y))
        {
            y = 0f;
        }
        Vector3 dir = new Vector3(x, y, 0);

        return dir;
    }

    /// <summary>
    /// Wraps by at most one turn into [0, 360), which covers eulerAngles.z ± 90. Example: 300 + 90
    /// = 390 becomes 30; 30 - 90 = -60 becomes 300.
    /// </summary>
    float transformAngle(float angleIn)
    {
        if (angleIn >= 360)
        {
            angleIn -= 360;
        }
        if (angleIn < 0)
        {
            angleIn += 360;
        }

        return angleIn;
    }
}

/// <summary>
/// One link of the spring, on the skin's prefab: the skin sets its colour ramp, line width (0 for
/// the default) and impact effect.
/// </summary>
public class Segment : MonoBehaviour
{
    /// <summary>
    /// Slot of this segment in the controller's segments array, set at creation and swapped by
    /// fixSlinky.
    /// </summary>
    public int index;
    /// <summary>
    /// The segment's own GameObject, assigned after instantiation.
    /// </summary>
    public GameObject go;
    public Rigidbody2D rb;
    /// <summary>
    /// Springs to the previous segment, anchored at its left and right ends; both are disabled on
    /// the top segment.
    /// </summary>
    public SpringJoint2D sj;
    public SpringJoint2D sj2;
    public LineRenderer lineRenderer;
    /// <summary>
    /// Ends of the colour ramp, read from the prefab at creation and, while updateColor is set on
    /// the top segment, again on every frame.
    /// </summary>
    public Color startColor;
    public Color endColor;
    /// <summary>
    /// Only read on the segment at slot 0.
    /// </summary>
    public bool updateColor;
    public float defaultHeight;

    public int getIndex()
    {
        return index;
    }

    public void setIndex(int index)
    {
        this.index = index;
    }

    /// <summary>
    /// Plays the impact effect, for skins whose prefab carries a ParticleSystem.
    /// </summary>
    public void hitStep()
    {
        ParticleSystem impact = GetComponent<ParticleSystem>();
        if (impact != null)
        {
            impact.Play();
        }
    }
}
