/*
 * Scrolls three parallax layers (sky, midground and foreground), each made of two copies of one
 * sprite laid end to end, and changes each layer to a new random sprite by way of a transition
 * sprite. SetBG must run first: it picks the starting sprites, measures each layer's width, places
 * the copies and sets scrollSpeed to zero. Update then eases scrollSpeed up, moves every layer at
 * its own fraction of it, and moves the copy that leaves on the left to the right of its partner.
 * It also spawns and moves random hills. InitBackgroundChanges only queues a change; the sprites
 * are swapped in Update as the copies wrap.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BackgroundController : MonoBehaviour
{

    [Header("Ingame-Objects")]
    public GameObject Sky1;
    public GameObject Sky2;

    public GameObject Bg1;
    public GameObject Bg2;

    public GameObject Fg1;
    public GameObject Fg2;

    [SerializeField]
    private GameObject progressParent;

    /// <summary>
    /// Width of one sky copy in world units, measured in SetBG. Update wraps a copy once its x is
    /// below minus this value.
    /// </summary>
    private float SkySizeX;
    private float BgSizeX;
    private float FgSizeX;

    public float scrollSpeed = 1;

    [Header("Prefabs")]
    public Sprite[] backgrounds;
    public Sprite[] midgrounds;
    public Sprite[] foregrounds;

    /// <summary>
    /// Index of the sprite a layer is changing to, or -1 while no change is pending; the BG and FG
    /// fields below work the same way.
    /// </summary>
    private int secondSkyRnd = -1;

    private int secondBGRnd = -1;

    private int secondFGRnd = -1;

    /// <summary>
    /// switchSky marks a change in progress. skyTransAmt counts the wraps since that change began:
    /// the first wrap shows transitionSky, mirrored when flipSky is set, and the third wrap ends
    /// the change.
    /// </summary>
    private bool switchSky = false;
    private int firstSkyRnd;
    private int skyTransAmt = 0;
    private bool flipSky = false;
    private Sprite transitionSky;

    private bool switchBG = false;
    private int firstBGRnd;
    private int BGTransAmt = 0;
    private bool flipBG = false;
    private Sprite transitionBG;

    private bool switchFG = false;
    private int firstFGRnd;
    private int FGTransAmt = 0;
    private bool flipFG = false;
    private Sprite transitionFG;

    public void SetBG()
    {
        // Re-rolls until the sky differs from Root.Instance.lastBG, so two runs in a row never
        // start on the same sky; the pick is stored back for the next call.
        do
            firstSkyRnd = Random.Range(0, backgrounds.Length);
        while (firstSkyRnd == Root.Instance.lastBG);

        Root.Instance.lastBG = firstSkyRnd;

        Sky1.GetComponent<SpriteRenderer>().sprite = backgrounds[firstSkyRnd];
        Sky2.GetComponent<SpriteRenderer>().sprite = backgrounds[firstSkyRnd];

        // Both copies hold the same sprite, so one width serves the pair. The second copy starts
        // 0.001 short of a full width from the first.
        SkySizeX = Sky1.GetComponent<SpriteRenderer>().bounds.size.x;
        Sky1.transform.position = new Vector3(0 + 0, 0.14f, 0);
        Sky2.transform.position = new Vector3(SkySizeX - 0.001f, 0.14f, 0);
        // Applies one step of the current scrollSpeed (scrollSpeed / 5) before scrollSpeed is
        // zeroed below.
        SetSkyPos();

        firstBGRnd = Random.Range(0, midgrounds.Length);
        Bg1.GetComponent<SpriteRenderer>().sprite = midgrounds[firstBGRnd];
        Bg2.GetComponent<SpriteRenderer>().sprite = midgrounds[firstBGRnd];

        BgSizeX = Bg1.GetComponent<SpriteRenderer>().bounds.size.x;
        Bg1.transform.position = new Vector3(0 + 0, -6.58f, 0);
        Bg2.transform.position = new Vector3(BgSizeX - 0.001f, -6.58f, 0);
        // SetBgPos replaces the y of -6.58 with -4.28, and SetFgPos below likewise turns -6.07
        // into -5.
        SetBgPos();

        firstFGRnd = Random.Range(0, foregrounds.Length);
        Fg1.GetComponent<SpriteRenderer>().sprite = foregrounds[firstFGRnd];
        Fg2.GetComponent<SpriteRenderer>().sprite = foregrounds[firstFGRnd];

        FgSizeX = Fg1.GetComponent<SpriteRenderer>().bounds.size.x;
        Fg1.transform.position = new Vector3(0 + 0, -6.07f, 0);
        Fg2.transform.position = new Vector3(FgSizeX - 0.001f, -6.07f, 0);
        SetFgPos();

        // Starting from zero lets Update ease the layers into motion.
        scrollSpeed = 0f;
    }

    /// <summary>
    /// Moves a pair left by a fraction of scrollSpeed on each call: the sky by scrollSpeed / 5, the
    /// midground by / 3 and the foreground by * 1.5, so nearer layers move faster. At the 0.035
    /// that Update approaches, this is 0.007, about 0.0117 and 0.0525 units per frame. Each call
    /// also resets the layer's y.
    /// </summary>
    void SetSkyPos()
    {
        Sky1.transform.position = new Vector3((Sky1.transform.position.x - (scrollSpeed / 5)), 0.14f, 0);
        Sky2.transform.position = new Vector3((Sky2.transform.position.x - (scrollSpeed / 5)), 0.14f, 0);
    }
    void SetBgPos()
    {
        Bg1.transform.position = new Vector3((Bg1.transform.position.x - (scrollSpeed / 3)), -4.28f, 0);
        Bg2.transform.position = new Vector3((Bg2.transform.position.x - (scrollSpeed / 3)), -4.28f, 0);
    }
    void SetFgPos()
    {
        Fg1.transform.position = new Vector3((Fg1.transform.position.x - (scrollSpeed * 1.5f)), -5, 0);
        Fg2.transform.position = new Vector3((Fg2.transform.position.x - (scrollSpeed * 1.5f)), -5, 0);
    }

    /// <summary>
    /// Queues a change on all three layers at once; each layer finishes on its own as its copies
    /// wrap.
    /// </summary>
    internal void InitBackgroundChanges()
    {
        SwitchSkySprites();
        SwitchBGSprites();
        SwitchFGSprites();
    }

    void SwitchSkySprites()
    {
        // If a change is already underway (at least one wrap done), its target becomes the new
        // start, so the next transition begins from the sprite now showing. If no wrap has
        // happened yet, the old start is kept and only the target is re-rolled.
        if (secondSkyRnd != -1 && skyTransAmt > 0)//if there is a second rnd then use that and rnd a new one
        {
            firstSkyRnd = secondSkyRnd;
            secondSkyRnd = -1;
        }
        // Loops until the target differs from the start, so the array needs at least two sprites.
        do
            secondSkyRnd = Random.Range(0, backgrounds.Length);
        while (secondSkyRnd == firstSkyRnd);//try while Random is the same

        switchSky = true;
        skyTransAmt = 0;

        // Each pair of sprites has one transition image, named with the lower 1-based index first.
        // Going to a lower index mirrors that image: changing from index 2 to 0 loads
        // Sky1transition3 with flipSky set to true.
        if (secondSkyRnd > firstSkyRnd)
        {
            transitionSky = Resources.Load<Sprite>("Backgrounds/FlyerTrans/Sky" + (firstSkyRnd + 1) + "transition" + (secondSkyRnd + 1));
            flipSky = false;
        }
        else
        {
            transitionSky = Resources.Load<Sprite>("Backgrounds/FlyerTrans/Sky" + (secondSkyRnd + 1) + "transition" + (firstSkyRnd + 1));
            flipSky = true;
        }
    }

    void SwitchBGSprites()
    {
        if (secondBGRnd != -1 && BGTransAmt > 0)//if there is a second rnd then use that and rnd a new one
        {
            firstBGRnd = secondBGRnd;
            secondBGRnd = -1;
        }
        do
            secondBGRnd = Random.Range(0, midgrounds.Length);
        while (secondBGRnd == firstBGRnd);//try while Random is the same

        switchBG = true;
        BGTransAmt = 0;
        if (secondBGRnd > firstBGRnd)
        {
            transitionBG = Resources.Load<Sprite>("Backgrounds/FlyerTrans/BG" + (firstBGRnd + 1) + "transition" + (secondBGRnd + 1));
            flipBG = false;
        }
        else
        {
            transitionBG = Resources.Load<Sprite>("Backgrounds/FlyerTrans/BG" + (secondBGRnd + 1) + "transition" + (firstBGRnd + 1));
            flipBG = true;
        }
    }

    void SwitchFGSprites()
    {
        if (secondFGRnd != -1 && FGTransAmt > 0)//if there is a second rnd then use that and rnd a new one
        {
            firstFGRnd = secondFGRnd;
            secondFGRnd = -1;
        }
        do
            secondFGRnd = Random.Range(0, foregrounds.Length);
        while (secondFGRnd == firstFGRnd);//try while Random is the same

        switchFG = true;
        FGTransAmt = 0;
        if (secondFGRnd > firstFGRnd)
        {
            transitionFG = Resources.Load<Sprite>("Backgrounds/FlyerTrans/FG" + (firstFGRnd + 1) + "transition" + (secondFGRnd + 1));
            flipFG = false;
        }
        else
        {
            transitionFG = Resources.Load<Sprite>("Backgrounds/FlyerTrans/FG" + (secondFGRnd + 1) + "transition" + (firstFGRnd + 1));
            flipFG = true;
        }
    }

    void Update()
    {
        if (Flyer.Instance)
        {
            // Hides the progress display in endless mode and shows it otherwise. Checking
            // activeInHierarchy first avoids calling SetActive every frame. This runs even while
            // the game is paused.
            if (Flyer.Instance.Endless && progressParent.activeInHierarchy)
            {
                progressParent.SetActive(false);
            }
            else if (!Flyer.Instance.Endless && !progressParent.activeInHierarchy)
            {
                progressParent.SetActive(true);
            }
        }

        // While the game is paused or a tutorial is showing, nothing scrolls and no hills spawn or
        // move.
        if (StoryUIController.Instance.m_pauseMode || (TutorialUIController.Instance && TutorialUIController.Instance.isShowing()))
            return;

        // Closes deltaTime * 0.2 of the gap to 0.035 each frame; at 60 fps that is about 0.33% per
        // frame.
        scrollSpeed = Mathf.Lerp(scrollSpeed, 0.035f, Time.deltaTime * 0.2f);

        // Once either copy is more than a full width past the left, the leftmost copy jumps 2 *
        // width - 0.001 to the right. For example, with a width of 20 and copies at -20.005 and
        // -0.006, the first copy moves to 19.994.
        if ((Sky1.transform.position.x < (-SkySizeX)) || (Sky2.transform.position.x < (-SkySizeX)))
        {
            SpriteRenderer leftMostSprite;
            if (Sky1.transform.position.x < Sky2.transform.position.x)
                leftMostSprite = Sky1.GetComponent<SpriteRenderer>();
            else
                leftMostSprite = Sky2.GetComponent<SpriteRenderer>();

            leftMostSprite.transform.position = new Vector3(leftMostSprite.transform.position.x + (2 * SkySizeX) - 0.001f, 0.14f, 0);

            // During a change, the wrap count decides what the recycled copy shows. The first wrap
            // shows the transition sprite and the next two show the new sprite, so after three
            // wraps both copies show the new sprite and the indices settle. flipSky is cleared
            // once used, and flipX is reset on the later wraps so a copy that showed the mirrored
            // transition displays the new sprite unmirrored.
            if (switchSky)
            {
                if (skyTransAmt == 0)
                {
                    leftMostSprite.sprite = transitionSky;
                    leftMostSprite.flipX = flipSky;
                    flipSky = false;
                }
                else
                {
                    leftMostSprite.sprite = backgrounds[secondSkyRnd];
                    if (leftMostSprite.flipX)
                    {
                        leftMostSprite.flipX = false;
                    }
                }

                skyTransAmt++;
                if (skyTransAmt == 3)
                {
                    switchSky = false;
                    skyTransAmt = 0;
                    firstSkyRnd = secondSkyRnd;
                    secondSkyRnd = -1;
                }
            }
        }
        SetSkyPos();

        if ((Bg1.transform.position.x < (-BgSizeX)) || (Bg2.transform.position.x < (-BgSizeX)))
        {
            SpriteRenderer leftMostBGSprite;
            if (Bg1.transform.position.x < Bg2.transform.position.x)
                leftMostBGSprite = Bg1.GetComponent<SpriteRenderer>();
            else
                leftMostBGSprite = Bg2.GetComponent<SpriteRenderer>();

            // The y of 0.14 set here is replaced right after by SetBgPos, which sets it to -4.28.
            leftMostBGSprite.transform.position = new Vector3(leftMostBGSprite.transform.position.x + (2 * BgSizeX) - 0.001f, 0.14f, 0);

            // Uses the same three-wrap sequence as the sky, with the midground arrays.
            if (switchBG)
            {
                if (BGTransAmt == 0)
                {
                    leftMostBGSprite.sprite = transitionBG;
                    leftMostBGSprite.flipX = flipBG;
                    flipBG = false;
                }
                else
                {
                    leftMostBGSprite.sprite = midgrounds[secondBGRnd];
                    if (leftMostBGSprite.flipX)
                    {
                        leftMostBGSprite.flipX = false;
                    }
                }

                BGTransAmt++;
                if (BGTransAmt == 3)
                {
                    switchBG = false;
                    BGTransAmt = 0;
                    firstBGRnd = secondBGRnd;
                    secondBGRnd = -1;
                }
            }
        }
        SetBgPos();

        if ((Fg1.transform.position.x < (-FgSizeX)) || (Fg2.transform.position.x < (-FgSizeX)))
        {
            SpriteRenderer leftMostFGSprite;
            if (Fg1.transform.position.x < Fg2.transform.position.x)
                leftMostFGSprite = Fg1.GetComponent<SpriteRenderer>();
            else
                leftMostFGSprite = Fg2.GetComponent<SpriteRenderer>();

            // The y of 0.14 set here is replaced right after by SetFgPos, which sets it to -5.
            leftMostFGSprite.transform.position = new Vector3(leftMostFGSprite.transform.position.x + (2 * FgSizeX) - 0.001f, 0.14f, 0);

            if (switchFG)
            {
                if (FGTransAmt == 0)
                {
                    leftMostFGSprite.sprite = transitionFG;
                    leftMostFGSprite.flipX = flipFG;
                    flipFG = false;
                }
                else
                {
                    leftMostFGSprite.sprite = foregrounds[secondFGRnd];
                    if (leftMostFGSprite.flipX)
                    {
                        leftMostFGSprite.flipX = false;
                    }
                }

                FGTransAmt++;
                if (FGTransAmt == 3)
                {
                    switchFG = false;
                    FGTransAmt = 0;
                    firstFGRnd = secondFGRnd;
                    secondFGRnd = -1;
                }
            }
        }
        SetFgPos();
        RandomHill();
    }

    [SerializeField]
    GameObject HillPrefab = null;

    List<GameObject> randomHills = new List<GameObject>();
    float lastHillPos;
    /// <summary>
    /// lastHillPos follows the newest hill's x and moves left by the same scrollSpeed / 4 as the
    /// hills. A new hill can therefore appear only after the last one has passed x = 0. From then
    /// on, each frame has a RandomHillChance (0.002) chance to spawn one at x = 20.
    /// </summary>
    private void RandomHill()
    {
        if ((lastHillPos < 0) && (Random.value <= GameConstants.RandomHillChance))
        {
            GameObject hill = Instantiate(HillPrefab, new Vector3(20, -4.35f, 0), Quaternion.Euler(0, 0, 0), transform);
            hill.name = "RandomHill";
            randomHills.Add(hill);
            lastHillPos = 20;
        }
        for (int i = 0; i < randomHills.Count; i++)
        {
            if (randomHills[i])
            {
                randomHills[i].transform.position = new Vector3(randomHills[i].transform.position.x - (scrollSpeed / 4), -4.35f, 0);
                // Hills past x = -20 are destroyed. Destroy takes effect after the current frame,
                // so the null check above and RemoveAll drop those entries on a later call.
                if (randomHills[i].transform.position.x < -20)
                    Destroy(randomHills[i]);
            }
        }
        randomHills.RemoveAll(o => o == null);
        lastHillPos -= (scrollSpeed / 4);
    }
}
