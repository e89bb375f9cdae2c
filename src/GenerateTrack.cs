/*
 * Builds an endless course by placing track pieces and environment pieces end to end, each new one
 * starting at the previous piece's end marker. Start lays an opening stretch, and later calls to
 * GeneratePiece and GenerateEnv extend it. GenerateEnv counts pieces and, once a level's length is
 * passed, inserts that level's transition piece, moves to the next level and sets needsFinishLine,
 * which the next GeneratePiece call consumes. The component also moves the level colours towards
 * the current level's palette, spawns clouds ahead of the camera each frame, and computes a
 * vertical offset for obstacles rising into view.
 */
using UnityEngine;

public class GenerateTrack : MonoBehaviour
{
    public SpriteRenderer skyGradient;
    [Reorderable] public levelData[] levels;
    public TrackScript[] trackPieces;
    public JumpRamp jumpRampPrefab;
    public FinishLine finishLinePrefab;
    [HideInInspector] public int pieceCount;
    public Transform trackParent;
    public Transform cloudParent;
    /// <summary>
    /// World position where the next track piece is placed; each GeneratePiece call moves it to the
    /// new piece's end marker.
    /// </summary>
    [HideInInspector] public Vector3 endPoint;
    /// <summary>
    /// Same as endPoint but for environment pieces, starting 1.5 units below the track.
    /// </summary>
    [HideInInspector] public Vector3 envEndPoint;
    [HideInInspector] public bool transitionMade = true;
    /// <summary>
    /// Number of plain trackPieces[0] pieces still owed before random pieces resume, taken from the
    /// last placed piece.
    /// </summary>
    int buffersNeeded;
    public bool useDebugVal;
    public int currentLevelId;
    [HideInInspector] public levelData currentlevel;
    public AnimationCurve objectAppearCurve;
    /// <summary>
    /// Set by GenerateEnv on a level change and cleared by the next GeneratePiece, which then
    /// places a piece with a finish line.
    /// </summary>
    bool needsFinishLine;
        //clouds
    public float cloudTrigger;
    void Awake()
    {
        The.generateTrack = this;
        endPoint = trackParent.transform.position;
        envEndPoint = endPoint + new Vector3(0,-1.5f,0);
    }
    /// <summary>
    /// Saves the next stage number, fades the stage text in and, after 1.2 s, out again. It then
    /// restarts the distance goal from the player's current distance; with distance 500, length 20
    /// and tileLength 10 the goal becomes 700. All colours blend from their current values over 1.2
    /// s.
    /// </summary>
    public void ChangeLevelColors()
    {
        Var.startingLevel++;
        Var.SaveData();
        LeanTween.value(this.gameObject, (float val) =>
        {
            The.guiControl.stageCompleteText.alpha = val;
        }, 0, 1, 0.35f).setEaseOutSine();
        The.guiControl.stageCompleteText.GetComponent<UnityEngine.UI.Text>().text = "STAGE " + Var.startingLevel.ToString() + " PASSED!";
        LeanTween.delayedCall(1.2f, () =>
         {
             LeanTween.value(this.gameObject, (float val) =>
             {
                 The.guiControl.stageCompleteText.alpha = val;
             }, 1, 0, 0.35f).setEaseInSine();
         });
        Var.levelDistanceStart = The.playerControl.transform.position.z;
        Var.levelCompleteDistance = (The.playerControl.distance + (currentlevel.length * currentlevel.tileLength));
		Color bgCol = currentlevel.GradientBotColor;
		Color topCol = currentlevel.GradientTopColor;
        LeanTween.value(this.gameObject, (Color col) =>
        {
            Camera.main.backgroundColor = col;
        }, Camera.main.backgroundColor, bgCol, 1.2f).setEaseOutQuad();
        LeanTween.value(this.gameObject, (Color col) =>
        {
            skyGradient.color = col;
        }, skyGradient.color, topCol, 1.2f).setEaseOutQuad();
        LeanTween.value(this.gameObject, (Color col) =>
        {
            RenderSettings.fogColor = col;
        }, RenderSettings.fogColor, bgCol, 1.2f).setEaseOutQuad();
        LeanTween.value(this.gameObject, (Color col) =>
        {
            Shader.SetGlobalColor("_WaterColor", col);
        }, Shader.GetGlobalColor("_WaterColor"), currentlevel.waterColor, 1.2f).setEaseOutQuad();
        LeanTween.value(this.gameObject, (Color col) =>
        {
            Shader.SetGlobalColor("_FoamColor", col);
        }, Shader.GetGlobalColor("_FoamColor"), currentlevel.foamColor, 1.2f).setEaseOutQuad();
        LeanTween.value(this.gameObject, (Color col) =>
        {
            Shader.SetGlobalColor("_ShoreFoamColor", col);
        }, Shader.GetGlobalColor("_ShoreFoamColor"), currentlevel.shoreFoamColor, 1.2f).setEaseOutQuad();
        The.guiControl.RefreshLevel();
    }
        
    void Start()
    {
        if (!useDebugVal)
        {
            currentLevelId = Var.startingLevel;
        }
        // Wraps the level index, so starting level 7 with 5 levels uses level 2.
        currentLevelId = currentLevelId % (levels.Length);
        currentlevel = levels[currentLevelId];
        //actually levels affect scene
        Camera.main.backgroundColor = currentlevel.GradientBotColor;
        skyGradient.color = currentlevel.GradientTopColor;
        RenderSettings.fogColor = currentlevel.GradientBotColor;
		Var.levelCompleteDistance = currentlevel.length * currentlevel.tileLength;
		Var.levelDistanceStart = 0;
        Shader.SetGlobalColor("_WaterColor", currentlevel.waterColor);
        Shader.SetGlobalColor("_FoamColor", currentlevel.foamColor);
        Shader.SetGlobalColor("_ShoreFoamColor", currentlevel.shoreFoamColor);
        if (currentlevel.dock)
        {
            WaterDock dock = Instantiate(currentlevel.dock, trackParent);
            Vector3 pp = The.playerControl.transform.position;
            // The dock sits 1 unit left of and 0.5 ahead of the player, at height 0.
            dock.transform.position = new Vector3(pp.x - 1, 0, pp.z + 0.5f);
        }
        // Three track and environment pairs give an opening stretch; before the tutorial is done,
        // a longer fixed sequence follows.
        for (int i = 0; i < 3; i++)
        {
            GeneratePiece(trackPieces[0]);
            GenerateEnv();
        }
        if (!Var.tutorialCompleted)
        {
            GeneratePiece(trackPieces[0]);
            GeneratePiece(trackPieces[0]);
            GeneratePiece(trackPieces[1]);
            GeneratePiece(trackPieces[0]);
        }
        GeneratePiece(trackPieces[1]);
    }
    /// <summary>
    /// A pending finish line overrides any passed piece, and a null piece falls back to
    /// GetTrackPiece.
    /// </summary>
    public void GeneratePiece(TrackScript piece = null)
    {
        if (needsFinishLine)
        {
            piece = trackPieces[0];
        }

        if (piece == null)
        {
            piece = GetTrackPiece();
        }

        var newPiece = Instantiate(piece, endPoint, Quaternion.identity);

        if (needsFinishLine == true)
        {
            newPiece.GenerateFinishLine();
            needsFinishLine = false;
        }

        // Overwrites rather than adds, so only the latest piece's buffer count applies.
        buffersNeeded = newPiece.buffersNeeded;
        endPoint = newPiece.endPoint.position;
        newPiece.transform.parent = trackParent;
    }

    /// <summary>
    /// Every call counts a piece. With length 10, the 11th call places the transition piece, resets
    /// the count and switches to the next level, wrapping to 0 after the last. Environment pieces
    /// of the new level come from the following call on.
    /// </summary>
    public void GenerateEnv(TrackScript piece = null)
    {
        pieceCount++;
        if (currentlevel.transition && pieceCount > currentlevel.length)
        {
            pieceCount = 0;
            piece = currentlevel.transition;
            currentLevelId = (currentLevelId + 1) % levels.Length;
            currentlevel = levels[currentLevelId];
            needsFinishLine = true;
        }

        if (piece == null)
        {
            piece = GetEnvPiece();
        }

        // Unlike track pieces, environment pieces keep their prefab rotation.
        var newPiece = Instantiate(piece, envEndPoint, piece.transform.rotation);
        envEndPoint = newPiece.endPoint.position;
        newPiece.transform.parent = trackParent;
    }
    /// <summary>
    /// Index 0 serves as the plain buffer piece. Random.Range with ints excludes the maximum, so
    /// the random pick spans 1 to Length-1 and needs at least two pieces.
    /// </summary>
    TrackScript GetTrackPiece()
    {
        if (buffersNeeded > 0)
        {
            buffersNeeded--;
            return trackPieces[0];

        }
        return trackPieces[Random.Range(1, trackPieces.Length)];
    }
    TrackScript GetEnvPiece()
    {
        return currentlevel.environment;
    }

    void Update()
    {
        GenerateCloud();
    }

    void GenerateCloud()
    {
        // At most one cloud spawns per frame, once the camera is within 500 units of the trigger;
        // x falls in -40..39 and y in 40..59.
        if (The.gameCamera.transform.position.z + 500 > cloudTrigger)
        {
            if (!currentlevel)
            {
                return;
            }
            if (currentlevel.clouds == null || currentlevel.clouds.Length == 0)
            {
                return;
            }
            Cloud cl = currentlevel.clouds[Random.Range(0, currentlevel.clouds.Length)];
            var newcloud = Instantiate(cl, new Vector3(Random.Range(-40, 40), Random.Range(40, 60), cloudTrigger), Quaternion.identity);
            newcloud.transform.SetParent(cloudParent);
            cloudTrigger += Random.Range(10, 20);
        }

    }

    /// <summary>
    /// Used by obstacles so they have a gradual down-up entrance, not sudden display
    /// </summary>
    /// <param name="globalPos">Position of spawning obstacle</param>
    /// <param name="offset">How far below the waterline </param>
    /// <param name="nearDistance">Where will convergence start (further inside fog)</param>
    /// <param name="farDistance">Where will convergence end (directly spawn on place</param>
    public Vector3 GetHorizonAppearPosition(Vector3 globalPos, float offset = -300, float nearDistance = 100, float farDistance = 2000)
    {
        // Distance up to nearDistance gives lerpVal 0 and beyond farDistance gives 1. With the
        // defaults, a distance of 1050 gives 0.5, and if the curve returns 0.5 the result is y =
        // -150. Only the y component is set.
        float dist = Mathf.Abs(globalPos.z - The.playerControl.transform.position.z);
        float lerpVal = Mathf.InverseLerp(nearDistance, farDistance, dist);
        float val = Mathf.Lerp(0, offset, objectAppearCurve.Evaluate(lerpVal));
        return new Vector3(0, val, 0);
    }

}
