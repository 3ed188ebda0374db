/*
 * Scene-wide holder of inspector-assigned prefabs, sprites and colours, plus a pool of instances
 * keyed by prefab. Get hands out an instance whose GameObject is inactive, or instantiates a new
 * one. Callers give an instance back by deactivating it. Start pre-fills the pool with 30 explode
 * effects and 30 bubble explosions when ExplodeEffect is set, then deactivates them all. It also
 * copies four ball sprites onto the no-more-moves panel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ReferanceHandler : MonoBehaviour 
{
	static public ReferanceHandler instance;

	public GameObject ExplodeEffect;
	public GameObject debugSprite;
	public GameObject BallPrefab;
	public GameObject FireballTrail;
	public GameObject BombTrail;
	public GameObject BallTrail;
	public GameObject BubbleExplode;
    public GameObject BubbleExplodeTutorial;
    public GameObject BombExplode;
    public GameObject FireballExplode;
	public Sprite EditorEmpty;
	public Sprite[] Balls;
	public Sprite BallBlock;
	public Sprite BallIce;
	public Sprite BallCream;
	public Sprite BallQuestion;
	public Sprite BallSpike;
	public Sprite BallFireball;
	public Sprite BallBomb;
	public GameObject ScoreText;
	public Color[] TextColor;
	public Sprite[] Star;
	public Sprite BoostA;
	public Sprite BoostB;
	public Sprite BoostC;
	public Sprite Coin;
	public Sprite EventLevelButtonActive;
    public Sprite[] BottonBarBoostSprits;
    public Sprite[] InGameBoostSprits;
    public GameObject CurveSprite;
    public GameObject CreationEffect;
    public GameObject ItemExplodePartical;
    public GameObject TwoBombsEffect;
    public GameObject RocketEffect;
    public GameObject BoostsNearEffect;
    public GameObject EndGameBoostCreationEffect;
    public GameObject EndGameBoostTrailEffect;
    public Sprite HorizontalItemSymble;
    public Sprite VeticalItemSymble;
    public Color[] TileColors;
    public Color BoarderColor;
    public GameObject expBig;
    public GameObject HorizontalRocketEffect;
    public GameObject VerticalRocketEffect;

    /// <summary>
    /// An instance counts as free whenever activeSelf is false. The pool has no separate release
    /// call.
    /// </summary>
    private Dictionary<GameObject, List<GameObject>> Pool = new Dictionary<GameObject, List<GameObject>>();

    void Awake()
	{
		instance = this;
	}

    void Start()
    {
        List<GameObject> list = new List<GameObject>();
        if (instance.ExplodeEffect != null)
        {
            for (int i = 0; i < 30; i++)
            {
                ExplodeEffect effect = ReferanceHandler.Get(instance.ExplodeEffect).GetComponent<ExplodeEffect>();
                // Each instance is activated right away so the next Get in this loop finds no free
                // one and instantiates another. That is how 30 distinct copies of each prefab are
                // created.
                effect.gameObject.SetActive(true);
                effect.transform.position = base.transform.position;
                effect.transform.localScale = base.transform.lossyScale;
                effect.ShowEffect(null, true);
                list.Add(effect.gameObject);

                GameObject bubble = ReferanceHandler.Get(instance.BubbleExplode);
                bubble.gameObject.SetActive(true);
                list.Add(bubble);
            }
        }
        // Deactivating them afterwards makes all 60 free for later Get calls.
        foreach (GameObject item in list)
        {
            item.SetActive(false);
        }

        SetNoMoreMovesGraphic();
    }

    void SetNoMoreMovesGraphic()
    {
        // Index 4 is used below, so at least five ball sprites are needed.
        if(NoMovesPanel.instnace == null || Balls == null || Balls.Length < 5)
        {
            return;
        }

        // Slots get sprites top=4, right=1, left=2, bottom=3, and each slot's "front" child is
        // hidden. Transform.Find returns null for a missing child, and the chained call would then
        // throw.
        NoMovesPanel.instnace.transform.Find("Balls").Find("top").GetComponent<Image>().sprite = Balls[4];
        NoMovesPanel.instnace.transform.Find("Balls").Find("top").Find("front").gameObject.SetActive(false);
        NoMovesPanel.instnace.transform.Find("Balls").Find("right").GetComponent<Image>().sprite = Balls[1];
        NoMovesPanel.instnace.transform.Find("Balls").Find("right").Find("front").gameObject.SetActive(false);
        NoMovesPanel.instnace.transform.Find("Balls").Find("left").GetComponent<Image>().sprite = Balls[2];
        NoMovesPanel.instnace.transform.Find("Balls").Find("left").Find("front").gameObject.SetActive(false);
        NoMovesPanel.instnace.transform.Find("Balls").Find("bottom").GetComponent<Image>().sprite = Balls[3];
        NoMovesPanel.instnace.transform.Find("Balls").Find("bottom").Find("front").gameObject.SetActive(false);
    }

    public static GameObject Get(GameObject prefab)
	{
		return instance.internalGet(prefab);
	}

	/// <summary>
	/// Scans every prefab's list, so the cost grows with the total number of pooled instances.
	/// </summary>
	public static bool IsPooled(GameObject item)
	{
		foreach (List<GameObject> items in instance.Pool.Values)
		{
			if (items.Contains(item))
			{
				return true;
			}
		}
		return false;
	}

	private GameObject internalGet(GameObject prefab)
	{
		// The first request for a prefab creates its empty list.
		if(!Pool.ContainsKey(prefab))
		{
			Pool.Add(prefab, new List<GameObject>());
		}

		// Walks backwards so removing destroyed entries, which compare equal to null in Unity,
		// does not skip any index.
		for(int i = Pool[prefab].Count - 1; i >= 0; i--)
		{
			if(Pool[prefab][i] != null)
			{
				if(!Pool[prefab][i].activeSelf)
				{
					return Pool[prefab][i];
				}
			}
			else
			{
				Pool[prefab].Remove(Pool[prefab][i]);
			}
		}

		// No free instance exists, so a new one is added. A list only shrinks when its entries
		// have been destroyed.
		GameObject newItem = GameObject.Instantiate(prefab);
		Pool[prefab].Add(newItem);
		return newItem;
	}
}
