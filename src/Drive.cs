/*
 * Drives a physics vehicle along a track of randomly generated sloped ground pieces, and ends the
 * run on a finish trigger, on a fall, or on stalling while flipped. Start spawns the first ground
 * and the sky and mountain backdrops. Each Update extends the track through generateNextPlatform
 * when the vehicle nears endPoint, and placeCoin dresses each new piece with coins, balls and
 * trees. endPoint and lift carry the previous piece's end and slope into the next one. Past
 * mapLength a single finish is spawned and generation stops; results go out through static fields
 * and Menu.state before the Menu scene loads.
 */
using System;
using UnityEngine;
using com.beltelor.LORVARELGame;

public class Drive : MonoBehaviour
{

    private string coinCoords = string.Empty;
    /// <summary>
    /// Collects sampled vehicle positions as text rows; Update appends to it every tgap units of x
    /// travel.
    /// </summary>
    private string tCoords = string.Empty;
    /// <summary>
    /// Upper bound for a generated piece's end height; generateNextPlatform retries until the end
    /// lies within 0..maxTop.
    /// </summary>
    private const int maxTop = 17;
    /// <summary>
    /// Slope in degrees of the most recently generated piece; Update uses it to decide whether the
    /// next piece starts after a gap.
    /// </summary>
    private float lift = -1;
    private const float chance = 0.3f;
    private const int gap = 10;
    private const int tgap = 10;
    private const float tchance = 0.3f;
    /// <summary>
    /// Next x position at which a position sample may be taken; it advances by tgap after each
    /// check.
    /// </summary>
    private int nextT = 10;
    private GameObject sky,mountains;
    public static int levelPoints=0;
    /// <summary>
    /// End of the track built so far. With the initial (25, 6), generation starts as soon as the
    /// vehicle's x passes -10.
    /// </summary>
    private Vector2 endPoint = new Vector2(25,6);
    private float zPos;
    private float xRot, yRot;
    private float originY;
    private GameObject goSkin;
    public static float speed;
    public static int car = 1;
    public static float levelTime;

    private Texture backTexture;
    private Texture playTexture;
    private Texture jumpTexture;
    private float oldMagnitude;
    public static bool childrenMergeDone;
    private Texture medal;
    private GUIStyle coinsStyle;
    private float backCooldown;
    void Start()
    {
        // z and the x/y rotations are cached so Update can pin the vehicle to its starting plane
        // and let it rotate only about z.
        zPos = transform.position.z;
        xRot = transform.localEulerAngles.x;
        yRot = transform.localEulerAngles.y;
        coinsStyle=new GUIStyle();
        coinsStyle.normal.textColor=coinsStyle.active.textColor=coinsStyle.hover.textColor=coinsStyle.focused.textColor=Color.white;
        coinsStyle.fontSize=Mathf.RoundToInt(Screen.height*0.1f);
        coinsStyle.fontStyle=FontStyle.Bold;
        medal=(Texture)Resources.Load("medal");
        levelTime=0;
        levelPoints=0;
        backTexture=(Texture)Resources.Load("back_button");
        playTexture=(Texture)Resources.Load("Play button");
        jumpTexture=(Texture)Resources.Load("Jump button");
        // Resting camera height; screen shake jitters y around this value so repeated shakes do
        // not drift vertically.
        originY=Camera.main.transform.position.y;

        LORVARELGame.instance.analytics.Event("Level", "Played", "Level nr. "+Menu.level, Menu.level, null, null);

        Instantiate(Resources.Load("ground"));
        sky=(GameObject)Instantiate(Resources.Load("sky"));
        mountains=(GameObject)Instantiate(Resources.Load("mountain"));
    }



    /// <summary>
    /// Spawns coins from Levels.TEMP_COINS rows of x, y, z, lifted 1.2 units, with the child's
    /// Animated component turned off.
    /// </summary>
    private void loadCoins()
    {
        double[,] coins = Levels.TEMP_COINS;
        for (int i = 0; i < coins.GetLength(0); i++)
        {
            GameObject go=Instantiate(Resources.Load("coin"), new Vector3((float)coins[i, 0], (float)coins[i, 1]+1.2f, (float)coins[i, 2]), Quaternion.identity)as GameObject;
            go.transform.FindChild("coin").GetComponent<Animated>().enabled=false;
        }
    }

    private void loadTrees()
    {
        double[,] trees = Levels.TEMP_TREES;
        for (int i=0;i<trees.GetLength(0);i++)
        {
            // Random.Range with int arguments excludes the upper bound, so this picks tree1 to
            // tree3; the scale factor lies in 1..3.
            GameObject go=(GameObject)Instantiate(Resources.Load("tree" + UnityEngine.Random.Range(1, 4)), new Vector3((float)trees[i, 0], (float)trees[i, 1]-0.5f, 14), Quaternion.identity);
            go.transform.localScale=Vector3.one*(UnityEngine.Random.value*2+1);
        }
    }

    /// <summary>
    /// Coins add to both the lifetime total and this run's count and are handed to FadeOut. The
    /// finish sets Menu.state 4 and advances Menu.level before returning to the menu.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("coin"))
        {
            Menu.totalCoins++;
            levelPoints++;
            Instantiate(Resources.Load("coinSound"));
            other.gameObject.AddComponent<FadeOut>();
        }
        if (other.CompareTag("finish"))
        {
            Menu.state = 4;
            LORVARELGame.instance.analytics.Event("Level", "Won", "Level nr. "+Menu.level, Menu.level, null, null);
            Menu.level++;
            Application.LoadLevel("Menu");
        }
    }
    /// <summary>
    /// Builds a fixed track from rows of [x scale, centre x, centre y, angle]. The last row also
    /// sets endPoint, and the finish is placed 25 units past it.
    /// </summary>
    private void loadLevel(int _level){
        double [,] level = Levels.getLevel(_level);
        for(int i = 0; i < level.GetLength(0); i++){
            GameObject ground = (GameObject) Instantiate(Resources.Load("ground"));
            ground.transform.position = new Vector3((float) level[i,1], (float) level[i,2], 0);
            ground.transform.localEulerAngles = new Vector3(0, 0, (float) level[i,3]);
            ground.transform.localScale = new Vector3((float) level[i,0], 1.8f, 1);
            if(i == level.GetLength(0) - 1){
                endPoint=new Vector2((float) level[i,1], (float) level[i,2]);
                // A piece is 50 units long per unit of x scale, the same factor
                // generateNextPlatform uses.
                float groundLength = 50 * (float) level[i,0];
                // Half the run is added because the piece is positioned by its centre.
                float xEnd = groundLength * Mathf.Cos(Mathf.Deg2Rad * Mathf.Abs( (float) level[i,3]))/2f;
                float yEnd = groundLength * Mathf.Sin(Mathf.Deg2Rad * (float) level[i,3])/2f;
                endPoint = endPoint + new Vector2(xEnd, yEnd);
            }
        }
        GameObject finish = (GameObject) Instantiate(Resources.Load("finish"));
        finish.transform.position = new Vector3(endPoint.x + 25, endPoint.y - 1, 0);
    }
    void OnGUI()
    {
        // Runs on every GUI pass so the screen never dims during play.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        useGUILayout = false;
        if (GUI.Button(new Rect(Screen.height * .05f, Screen.height * .1f, Screen.height * .15f, Screen.height * .15f), backTexture, GUIStyle.none))
        {
            Menu.state = 2;
            Application.LoadLevel("Menu");
        }
        // The jump and play buttons are drawn only; their results are ignored, and driving comes
        // from the touch halves read by goForward and goBackward.
        GUI.Button(new Rect(Screen.width * .05f, Screen.height * .8f, Screen.height * .15f, Screen.height * .15f), jumpTexture, GUIStyle.none);
        GUI.Button(new Rect(Screen.width * .95f - Screen.height * .15f, Screen.height * .8f, Screen.height * .15f, Screen.height * .15f), playTexture, GUIStyle.none);
        GUI.DrawTexture(new Rect(Screen.width*.95f-Screen.height*.15f-Screen.height*.22f, Screen.height*.1f, Screen.height*.15f, Screen.height*.15f), medal);
        OGUI.DrawOutline(new Rect(Screen.width*.95f-Screen.height*.2f, Screen.height*.12f, Screen.height*.2f, Screen.height*.15f), levelPoints.ToString(), coinsStyle, new Color(0.59765625f, 0.2734375f, 0.05859375f));
    }

    bool goForward
    {
        get
        {
            // Any touch on the right half counts; with one touch on each half, goForward and
            // goBackward are both true.
            foreach (Touch touch in Input.touches)
            {
                if (touch.position.x > Screen.width / 2)
                    return true;
            }
            return Input.GetKey(KeyCode.RightArrow);
        }
    }

    bool goBackward
    {
        get
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.position.x <= Screen.width / 2)
                    return true;
            }
            return Input.GetKey(KeyCode.LeftArrow);
        }
    }

    public void OnApplicationQuit()
    {
        if (LORVARELGame.instance.analytics != null)
            LORVARELGame.instance.analytics.SessionEnd();
    }
    /// <summary>
    /// Picks a random length scale r and slope, retrying until the end height is within 0..maxTop.
    /// Example: level 0, r = 1, lift = 5 gives yEnd ≈ -4.36 and a horizontal run ≈ 49.81, so the
    /// end is 4.36 above startPoint.y.
    /// </summary>
    void generateNextPlatform(Vector2 startPoint)
    {
        GameObject ground = (GameObject)Instantiate(Resources.Load("ground"));
        // Starting at -1 forces at least one pass through the loop.
        float bottom = -1;
        float length = 0;
        float yEnd = 0;
        float r = 1;
        while (bottom < 0 || bottom > maxTop)
        {
            // The length spread widens by 1% per level, and the slope range by 2 degrees per level
            // in each direction.
            r = UnityEngine.Random.Range(1-Menu.level*.01f, 1+Menu.level*.01f);
            length = 50 * r;
            if (UnityEngine.Random.value > .5f)
            {
                lift = UnityEngine.Random.Range(0, 10 + Menu.level * 2);
            }
            else
            {
                lift = UnityEngine.Random.Range(-10-Menu.level*2, 0);
                length = 50 * r;
            }
            yEnd = -length * Mathf.Sin(Mathf.Deg2Rad * lift);
            length *= Mathf.Cos(Mathf.Abs(Mathf.Deg2Rad * lift));
            bottom = startPoint.y-yEnd;
        }

        // The piece is positioned by its centre: halfway along the run, and 6 below the midpoint
        // height between start and end (bottom + yEnd/2).
        ground.transform.position = new Vector3(startPoint.x + length / 2, bottom - 6 + yEnd / 2, 0);
        ground.transform.localEulerAngles = new Vector3(0, 0, lift);
        ground.transform.localScale = new Vector3(r, 1.8f, 1);

        // Recording the new end here is what lets Update decide when to build the next piece.
        endPoint = new Vector2(startPoint.x + length, bottom);
        placeCoin(startPoint, endPoint, lift);
    }

    /// <summary>
    /// Track length before the finish appears, e.g. level 3 gives 1000.
    /// </summary>
    int mapLength { get { return Menu.level * 100 + 700; } }
    /// <summary>
    /// Walks the piece in steps of gap. Each step places either a coin (30%) or, failing that, a
    /// ball with a level-scaled chance, and separately a tree at 50%. Heights follow the straight
    /// line from start to end, interpolated by rp.
    /// </summary>
    void placeCoin(Vector2 startPoint, Vector2 endPoint, float lift)
    {
        for (float p = startPoint.x; p < endPoint.x; p += gap)
        {
            if (UnityEngine.Random.value < chance)
            {
                float rp = (p - startPoint.x) / (endPoint.x - startPoint.x);
                // Coins sit 7 below the line, plus up to 3 of random height.
                float coinY = rp * (endPoint.y - startPoint.y) + startPoint.y - 7 + UnityEngine.Random.value * 3;
                Instantiate(Resources.Load("coin"), new Vector3(p, coinY, transform.position.z), Quaternion.identity);
            }
            else if (UnityEngine.Random.value < .05f + Menu.level / 500f)
            {
                float rp = (p - startPoint.x) / (endPoint.x - startPoint.x);
                float coinY = rp * (endPoint.y - startPoint.y) + startPoint.y - 7 + UnityEngine.Random.value * 3;
                // The rounded value yields ball 0 to ball 5, with the end values half as likely;
                // half of the balls are mirrored in x.
                GameObject ball = (GameObject)Instantiate(Resources.Load("ball " + Mathf.RoundToInt(UnityEngine.Random.value * 5)), new Vector3(p, coinY, transform.position.z), Quaternion.identity);
                if (UnityEngine.Random.value > .5f)
                {
                    ball.transform.localScale = new Vector3(ball.transform.localScale.x * -1, ball.transform.localScale.y, 1);
                }
            }
            // Trees stay more than 2 units from either end; tree2 is tilted to match the slope.
            if (p > startPoint.x + 2 && p < endPoint.x - 2 && UnityEngine.Random.value < .5f)
            {
                float rp = (p - startPoint.x) / (endPoint.x - startPoint.x);
                float coinY = rp * (endPoint.y - startPoint.y) + startPoint.y - 9;
                int treeNr = Mathf.RoundToInt(UnityEngine.Random.value * 2) + 1;
                GameObject tree = (GameObject)Instantiate(Resources.Load("tree" + treeNr), new Vector3(p, coinY, transform.position.z), Quaternion.identity);
                tree.transform.localScale *= UnityEngine.Random.value * 3 + 1;
                if (treeNr == 2)
                {
                    tree.transform.Rotate(new Vector3(0, 0, 1), lift);
                }
            }
        }
    }

    private bool recorded = false;
    void Update()
    {
        // recorded makes this fire once; after it, the next branch no longer generates pieces.
        if (transform.position.x > mapLength && !recorded)
        {
            recorded = true;
            GameObject finish = (GameObject)Instantiate(Resources.Load("finish"));
            finish.transform.position = new Vector3(endPoint.x + 30, endPoint.y - 6, 0);
        }

        if (transform.position.x > endPoint.x - 35 && !recorded)
        {
            // A gap before the next piece exists only after an upward slope, and it grows with
            // that slope and with the level.
            float jumpPoint=lift > 0 ? UnityEngine.Random.Range(0, lift * (1 + Menu.level * .05f)) : 0;
            float bottom = lift > 0 ? UnityEngine.Random.Range(-jumpPoint, endPoint.y) : 0;
            // The next start height is random between 0 and just under the previous end height.
            Vector2 startPoint = new Vector2(endPoint.x + jumpPoint, UnityEngine.Random.Range(0, endPoint.y-.2f));
            generateNextPlatform(startPoint);
        }
        if (transform.position.x > nextT)
        {
            if (UnityEngine.Random.value < tchance)
                tCoords = tCoords + "{" + string.Format("{0:#,###.##}, {1:#,###.##}, {2:#,###.##}", transform.position.x, transform.position.y, transform.position.z) + "},\n";
            nextT += tgap;
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Menu.state = 2;
            Application.LoadLevel("Menu");
        }

        // Until CombineChildren reports done, the plain body stays visible. Afterwards the car
        // skin is attached, the MeshFilter's mesh becomes the collider mesh, and the body's
        // renderer is hidden.
        if (!goSkin)
        {
            CombineChildren component = gameObject.GetComponent<CombineChildren>();
            if (component == null)
            {
                component = gameObject.AddComponent<CombineChildren>();
            }
            if (component.done)
            {
                goSkin = (GameObject)Instantiate(Resources.Load("car" + car));
                goSkin.transform.parent = transform;
                goSkin.transform.localPosition = new Vector3(0, 0.2f, -1);
                ((MeshCollider)collider).sharedMesh = GetComponent<MeshFilter>().mesh;
                transform.renderer.enabled = false;
            }
        }

        if (goForward)
        {
            // Drive force only applies below the speed cap and while the vehicle is upright (z
            // angle within 90 degrees of level).
            if (rigidbody.velocity.magnitude < 15 + Menu.maxSpeedLevel * 2)
                if (transform.localEulerAngles.z < 90 || transform.localEulerAngles.z > 270)
                {
                    rigidbody.angularVelocity += new Vector3(0, 0, Time.deltaTime * .5f);
                    rigidbody.AddForce(new Vector3(Time.deltaTime * (600 + Menu.accLevel * 100), 0, 0));
                }
        }
        if (goBackward && backCooldown <= 0)
        {
            // Jump force grows 10% per jump level, e.g. jumpLevel 5 gives 450; the 1.5 s cooldown
            // prevents repeated jumps.
            rigidbody.AddForce(new Vector3(0, 300 * (1 + Menu.jumpLevel/10f), 0));
            backCooldown = 1.5f;
            Instantiate(Resources.Load("JumpSound"), transform.position, Quaternion.identity);
        }
        if(backCooldown>0){
            backCooldown-=Time.deltaTime;
        }
        // These are re-applied every frame to undo any physics drift out of the plane or off the z
        // axis.
        transform.position = new Vector3(transform.position.x, transform.position.y, zPos);
        // The backdrops follow at 90% and 80% of the vehicle's x for parallax.
        sky.transform.position=new Vector3(transform.position.x*.9f, sky.transform.position.y, sky.transform.position.z);
        mountains.transform.position=new Vector3(transform.position.x*.8f, mountains.transform.position.y, mountains.transform.position.z);
        transform.localEulerAngles = new Vector3(xRot, yRot, transform.localEulerAngles.z);
        // speed is signed by travel direction; it drives the engine pitch, e.g. 15 gives pitch 2
        // and -15 gives 0.
        speed = rigidbody.velocity.magnitude;
        if(rigidbody.velocity.x<0){
            speed=-speed;
        }
        // A flipped vehicle that has nearly stopped counts as a loss (Menu.state 3), as does
        // falling below y -12.
        if (!(transform.localEulerAngles.z < 90 || transform.localEulerAngles.z > 270))
        {
            if (Mathf.Abs(speed) < 1f)
            {
                Menu.state = 3;
                LORVARELGame.instance.analytics.Event("Level", "Lost", "Level nr. "+Menu.level, Menu.level, null, null);
                Application.LoadLevel("Menu");
            }
        }
        if (rigidbody.velocity.x == 0)
        {
            speed = 0;
        }
        audio.pitch = 1 + speed/15f;
        levelTime += Time.deltaTime;

        if (transform.position.y < -12)
        {
            Menu.state = 3;
            LORVARELGame.instance.analytics.Event("Level", "Lost", "Level nr. "+Menu.level, Menu.level, null, null);
            Application.LoadLevel("Menu");
        }
        // A change in speed of more than 8 within one frame, such as a hard landing, starts a 0.5
        // s shake.
        float delta = Mathf.Abs(oldMagnitude - rigidbody.velocity.magnitude);
        if (delta > 8)
        {
            shakeScreen();
        }
        oldMagnitude = rigidbody.velocity.magnitude;
        if (shakeCooldown > 0)
        {
            shakeCooldown -= Time.deltaTime;
            // x gets a new offset added to its current value each frame, while y is re-jittered
            // around originY.
            Camera.main.transform.position = new Vector3(Camera.main.transform.position.x+(UnityEngine.Random.value-.5f)*.3f, originY+(UnityEngine.Random.value-.5f)*.3f, Camera.main.transform.position.z);
        }
    }
    private void shakeScreen()
    {
        shakeCooldown = .5f;
    }
    private float shakeCooldown = 0;
}
