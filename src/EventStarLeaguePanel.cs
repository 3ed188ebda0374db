/*
 * Drives a league leaderboard screen. It binds UI parts by child name once, then on each enable
 * fills a scrolling chart of the current league from EventStarLeague. When a finished league
 * result is waiting, it also fills a second chart of that past league, with its prize and league
 * change. Both charts reuse pooled copies of a hidden template row, scroll so the local player's
 * row is in view, and give that row a floatingScrollViewItem that pins it inside the viewport.
 * Claiming the past prize and changing league wait until the panel finishes entering, and name
 * edits go straight to EventStarLeague.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EventStarLeaguePanel : MenuPanel, IManageStart {
	/// <summary>
	/// Set in ManageStart, so it is null until that has run.
	/// </summary>
	public static EventStarLeaguePanel instance;
	/// <summary>
	/// Added to the panel itself in ManageStart; old_svca is added lazily to the past-league chart
	/// root the first time a past result is shown.
	/// </summary>
	ScrollViewContentAdjust svca;
	ScrollViewContentAdjust old_svca;
	/// <summary>
	/// Template rows found by name, hidden at the end of ManageStart and cloned into itemsPool and
	/// old_itemsPool.
	/// </summary>
	GameObject row_prefab;
	GameObject old_row_prefab;
	Text timeLeftText;
	Text yourRankText;
	Text old_yourRankText;
	Image cupImage;
	Image old_cupImage;
	
	Transform oldPrizeParent;
	GameObject OldChartParent;

	InputField playerNameInput;
	InputField playerNameInputpop;
	GameObject firstOpenNamePop;
	/// <summary>
	/// Pools grow to the longest chart shown and never shrink; surplus rows are deactivated, not
	/// destroyed.
	/// </summary>
	List<GameObject> itemsPool = new List<GameObject>();
	List<GameObject> old_itemsPool = new List<GameObject>();
	/// <summary>
	/// Name label in the local player's row, kept so name edits update it without rebuilding the
	/// list.
	/// </summary>
	Text playerNameItemText;
	/// <summary>
	/// Deferred claim built by TryShowLastReward and run once by OnFinishEnter.
	/// </summary>
	Action OnFinishEnterAction;

	/// <summary>
	/// Walks every descendant, inactive ones included, and binds by exact name, so when several
	/// objects share a name the last one found wins. Listeners are removed before being added, so
	/// calling this again does not stack handlers. Objects named Item and ItemP must exist, because
	/// both are deactivated at the end.
	/// </summary>
	public void ManageStart() {
		instance = this;
		svca = gameObject.AddComponent<ScrollViewContentAdjust>();

		Transform[] allChildren = GetComponentsInChildren<Transform>(true);
		foreach (Transform child in allChildren) {
			// Clears the price label inside each of Bundle1 to Bundle6.
			for (int i = 1; i <= 6; i++) {
				if (child.name.Equals("Bundle" + i)) {
					Transform[] subChildren = child.GetComponentsInChildren<Transform>(true);
					foreach (Transform sub in subChildren) {
						if (sub.name.Equals("Text - Price")) {
							sub.GetComponent<Text>().text = string.Empty;
						}
					}
				}
			}
			if (child.name.Equals("Item")) {
				row_prefab = child.gameObject;
			}
			if (child.name.Equals("Button - Exit")) {
				child.GetComponent<Button>().onClick.RemoveAllListeners();
			}
			if (child.name.Equals("Button - Exit")) {
				child.GetComponent<Button>().onClick.AddListener(() => OnClickClosePanel());
			}
			if (child.name.Equals("Text - EndTime")) {
				timeLeftText = child.gameObject.GetComponent<Text>();
			}
			if (child.name.Equals("Text - yourRank")) {
				yourRankText = child.gameObject.GetComponent<Text>();
			}
			if (child.name.Equals("Image-trophy")) {
				cupImage = child.gameObject.GetComponent<Image>();
			}

			if (child.name.Equals("old_yourRankText")) {
				old_yourRankText = child.gameObject.GetComponent<Text>();
			}
			if (child.name.Equals("Image-old_trophy")) {
				old_cupImage = child.gameObject.GetComponent<Image>();
			}

			if (child.name.Equals("WonPrizeParent")) {
				oldPrizeParent = child;
			}
			if (child.name.Equals("ItemP")) {
				old_row_prefab = child.gameObject;
			}
			if (child.name.Equals("LastLeaguePanel")) {
				OldChartParent = child.gameObject;
			}
			if (child.name.Equals("InputField-name")) {
				playerNameInput = child.gameObject.GetComponent<InputField>();
				playerNameInput.text = EventStarLeague.GetPlayerName();
				playerNameInput.onEndEdit.RemoveAllListeners();
				// After storing, the field is re-read from GetPlayerName so it shows the stored
				// name rather than the raw typed text.
				playerNameInput.onEndEdit.AddListener((s) => {
					EventStarLeague.SetPlayerName(s); playerNameInput.text = EventStarLeague.GetPlayerName();
					if (playerNameItemText != null) {
						playerNameItemText.text = EventStarLeague.GetPlayerName();
					}
				});
			}
			if (child.name.Equals("InputField-namepop")) {
				playerNameInputpop = child.gameObject.GetComponent<InputField>();
				playerNameInputpop.text = EventStarLeague.GetPlayerName();
				playerNameInputpop.onEndEdit.RemoveAllListeners();
				// The popup field also writes the main field, keeping both in step.
				playerNameInputpop.onEndEdit.AddListener((s) => {
					EventStarLeague.SetPlayerName(s); playerNameInputpop.text = EventStarLeague.GetPlayerName();
					playerNameInput.text = EventStarLeague.GetPlayerName();
					if (playerNameItemText != null) {
						playerNameItemText.text = EventStarLeague.GetPlayerName();
					}
				});
			}
			if (child.name.Equals("FirstSelectNamePop")) {
				firstOpenNamePop = child.gameObject;
				// GetInt returns 0 for a missing key, so the first-name popup shows until
				// OnClickedPlayerNameDone stores 1.
				firstOpenNamePop.SetActive(PlayerPrefs.GetInt("slcnmset") == 0);
			}
			if (child.name.Equals("Button - Done")) {
				child.GetComponent<Button>().onClick.RemoveAllListeners();
			}
			if (child.name.Equals("Button - Done")) {
				child.GetComponent<Button>().onClick.AddListener(() => OnClickedPlayerNameDone());
			}
		}
		// Hiding the templates keeps them out of the list; clones copy the inactive state and are
		// switched on by the pool loops.
		row_prefab.SetActive(false);
		old_row_prefab.SetActive(false);
	}

	public int Priority() {
		return 0;
	}

	/// <summary>
	/// The past chart is hidden first so it stays hidden unless TryShowLastReward finds a result;
	/// then the current list is built and the time label filled at once instead of on the next
	/// frame.
	/// </summary>
	void OnEnable() {
		OldChartParent.SetActive(false);
		TryShowLastReward(false);
		SetList();
		Update();
	}

	void OnClickedPlayerNameDone() {
		Audio.instance.playSound("Click", 0.05f);
		firstOpenNamePop.SetActive(false);
		PlayerPrefs.SetInt("slcnmset", 1);

	}

	void Update() {
		timeLeftText.text = "time left " + EventStarLeague.GetTimeLeft();
	}

	/// <summary>
	/// Consumes the stored last result: it is cleared before the null check, so a second call
	/// returns false. Returns true only when a result was shown. A result whose day has no chart
	/// is left unclaimed, so the next reply that lists that day stores it again.
	/// </summary>
	public bool TryShowLastReward(bool show) {
		LeagueResult rs = EventStarLeague.LastLeagueResult;
		EventStarLeague.LastLeagueResult = null;
		if (rs == null) {
			return false;
		}
		LeagueData data = EventStarLeague.GetChartData(rs.dayID);
		if (data == null) {
			return false;
		}
		if (show) {
			Show();
		}
		OldChartParent.SetActive(true);

		// Stays 0 when no row's player_id matches IdInServer, so the rank then reads 1.
		int local_pos_index = 0;
		int leagueIndex = rs.leagueIndex;

		// League indices are 1-based here: league 1 uses sprite 0.
		old_cupImage.sprite = SpritesRef.instance.LeagueTrophySprites[leagueIndex - 1];

		for (int i = 0; i < data.players_data.Count; i++) {
			PlayerData pd = data.players_data[i];
			GameObject item = null;
			// Reuses the i-th pooled row if there is one; SetAsLastSibling in both branches keeps
			// sibling order equal to rank order.
			if (old_itemsPool.Count > i) {
				item = old_itemsPool[i];
				item.transform.SetAsLastSibling();
			}
			else {
				item = Instantiate(old_row_prefab);
				item.transform.SetParent(old_row_prefab.transform.parent);
				item.transform.localScale = old_row_prefab.transform.localScale;
				item.transform.localPosition = old_row_prefab.transform.localPosition;
				item.transform.SetAsLastSibling();

				old_itemsPool.Add(item);
			}

			bool islocalPlayer = pd.player_id == EventStarLeague.IdInServer;

			if (islocalPlayer) {
				local_pos_index = i;
			}

			SetItemWithData(item, pd, islocalPlayer, i + 1, leagueIndex);
		}
		for (int i = 0; i < old_itemsPool.Count; i++) {
			old_itemsPool[i].SetActive(i < data.players_data.Count);
		}

		if (old_svca == null) {
			old_svca = OldChartParent.AddComponent<ScrollViewContentAdjust>();
		}
		// Offset from the local row index p in a chart of n rows: (p - 2.5 * (1 - p / n)) / n,
		// clamped to 0..1. For n = 20 and p = 10: 1 - 0.5 = 0.5, 2.5 * 0.5 = 1.25, (10 - 1.25) /
		// 20 = 0.4375, so SetScrollPrecent gets 0.5625. Any p of 5 or less forces the offset to 0
		// and passes 1.0.
		float off_a = (local_pos_index - (1.5f + 1f) * (1.0f - (float)local_pos_index / (float)data.players_data.Count)) / data.players_data.Count;
		off_a = (off_a < 0.0f) ? 0.0f : off_a;
		off_a = (off_a > 1.0f) ? 1.0f : off_a;
		if (local_pos_index <= 5) {
			off_a = 0.0f;
		}
		old_svca.Refresh();
		old_svca.SetScrollPrecent(1.0f - off_a);

		// Rank is shown 1-based.
		old_yourRankText.text = "You Ranked\n" + (local_pos_index + 1);

		Transform[] allChildrenOld = this.oldPrizeParent.GetComponentsInChildren<Transform>(true);
		SinglePrize prize = EventStarLeague.GetPrize(leagueIndex, local_pos_index + 1);
		int leagueIndexChange = EventStarLeague.GetLeagueIndexChange(leagueIndex, local_pos_index + 1);
		// The prize, claim and league change are captured now and applied only in OnFinishEnter.
		// SendStarDelta(0) is sent after the league index has changed.
		OnFinishEnterAction = () => {
			if (prize != null) {
				prize.giveOneAction.Invoke(1);
			}
			EventStarLeague.ClaimOldLeagueData(rs.dayID);
			EventStarLeague.ChangeCurrentLeagueIndex(leagueIndexChange);
			EventStarLeague.SendStarDelta(0);
		};

		// The prize block shows for a prize, a league change, or both.
		oldPrizeParent.gameObject.SetActive(prize != null || leagueIndexChange != 0);

		foreach (Transform child in allChildrenOld) {
			if (child.name.Equals("LeagueTypeChange")) {
				child.gameObject.SetActive(leagueIndexChange != 0);
				// With both a prize and a league change, the change badge sits at x 37 and
				// PrizeParent at -37; when only one is shown it sits at 0.
				child.localPosition = new Vector3((prize == null) ? 0 : 37, child.localPosition.y, child.localPosition.z);
			}
			// With a change of 0, neither branch runs, so the arrows and target sprite keep their
			// earlier state.
			if (leagueIndexChange > 0) {
				if (child.name.Equals("Image - LeagueTypeChange")) {
					// Target league sprite: leagueIndex 2 with change +1 gives index 2, the third
					// sprite; with change -1 it gives index 0.
					child.GetComponent<Image>().sprite = SpritesRef.instance.LeagueTrophySprites[leagueIndex - 1 + leagueIndexChange];
				}
				if (child.name.Equals("Image - ArrowUp")) {
					child.gameObject.SetActive(true);
				}
				if (child.name.Equals("Image - ArrowDown")) {
					child.gameObject.SetActive(false);
				}
			}
			if (leagueIndexChange < 0) {
				if (child.name.Equals("Image - LeagueTypeChange")) {
					child.GetComponent<Image>().sprite = SpritesRef.instance.LeagueTrophySprites[leagueIndex - 1 + leagueIndexChange];
				}
				if (child.name.Equals("Image - ArrowUp")) {
					child.gameObject.SetActive(false);
				}
				if (child.name.Equals("Image - ArrowDown")) {
					child.gameObject.SetActive(true);
				}
			}

			if (child.name.Equals("PrizeParent")) {
				child.gameObject.SetActive(prize != null);
				child.localPosition = new Vector3((leagueIndexChange == 0) ? 0 : -37, child.localPosition.y, child.localPosition.z);
			}
			if (child.name.Equals("Text - PrizeText") && prize != null) {
				child.GetComponent<Text>().text = prize.Name;
			}
			if (child.name.Equals("Image - Prize") && prize != null) {
				child.GetComponent<Image>().sprite = prize.BoostSprite;
			}
		}
		return true;
	}


	public override void OnClickClosePanel() {
		base.OnClickClosePanel();
		GameActionManager.Next();
	}

	/// <summary>
	/// Runs the deferred claim at most once, since it is cleared afterward, then focuses the name
	/// popup field if it is showing.
	/// </summary>
	public override void OnFinishEnter() {
		base.OnFinishEnter();

		if (OnFinishEnterAction != null) {
			OnFinishEnterAction();
		}
		OnFinishEnterAction = null;

		if (playerNameInputpop.gameObject.activeInHierarchy) {
			playerNameInputpop.Select();
		}
	}

	/// <summary>
	/// lastDataIndex also starts at 0, so SetList would skip a CurrentDataIndex of 0 anyway.
	/// </summary>
	public bool CanShowPanel() {
		int currentDataIndex = EventStarLeague.CurrentDataIndex;
		if (currentDataIndex == 0) {
			return false;
		}
		var data = EventStarLeague.GetChartData();
		if (data == null) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// CurrentDataIndex of the last completed build; SetList does nothing while it is unchanged.
	/// </summary>
	int lastDataIndex = 0;
	void SetList() {
		if (EventStarLeague.CurrentDataIndex == lastDataIndex) {
			return;
		}
		LeagueData data = EventStarLeague.GetChartData();
		if (data == null) {
			Debug.LogError("EventStarLeaguePanel unexpected error, did clicked menu button?");
			return;
		}

		int local_pos_index = 0;
		// The current chart uses GetCurrentLeagueIndex, while the past chart uses the index stored
		// in the result.
		int leagueIndex = EventStarLeague.GetCurrentLeagueIndex();
		cupImage.sprite = SpritesRef.instance.LeagueTrophySprites[leagueIndex - 1];

		for (int i = 0; i < data.players_data.Count; i++) {
			PlayerData pd = data.players_data[i];
			GameObject item = null;
			if (itemsPool.Count > i) {
				item = itemsPool[i];
				item.transform.SetAsLastSibling();
			}
			else {
				item = Instantiate(row_prefab);
				item.transform.SetParent(row_prefab.transform.parent);
				item.transform.localScale = row_prefab.transform.localScale;
				item.transform.localPosition = row_prefab.transform.localPosition;
				item.transform.SetAsLastSibling();
				itemsPool.Add(item);
			}

			bool islocalPlayer = pd.player_id == EventStarLeague.IdInServer;

			if (islocalPlayer) {
				local_pos_index = i;
			}

			SetItemWithData(item, pd, islocalPlayer, i + 1, leagueIndex);
		}
		for (int i = 0; i < itemsPool.Count; i++) {
			itemsPool[i].SetActive(i < data.players_data.Count);
		}
		// Same scroll offset rule as the past chart in TryShowLastReward.
		float off_a = (local_pos_index - (1.5f + 1f) * (1.0f - (float)local_pos_index / (float)data.players_data.Count)) / data.players_data.Count;
		off_a = (off_a < 0.0f) ? 0.0f : off_a;
		off_a = (off_a > 1.0f) ? 1.0f : off_a;
		if (local_pos_index <= 5) {
			off_a = 0.0f;
		}
		svca.Refresh();
		svca.SetScrollPrecent(1.0f - off_a);

		// Recorded only after a full build, so a null chart leaves it unchanged and the next
		// enable tries again.
		lastDataIndex = EventStarLeague.CurrentDataIndex;
		yourRankText.text = "Current rank " + (local_pos_index + 1);
	}

	/// <summary>
	/// Fills one row; position is the 1-based rank used to look up the prize and the league change.
	/// </summary>
	void SetItemWithData(GameObject item, PlayerData data, bool isLocalPlayer, int position, int leagueIndex) {
		bool useAlt = true;

		Transform[] allChildren = item.GetComponentsInChildren<Transform>(true);
		SinglePrize prize = EventStarLeague.GetPrize(leagueIndex, position);
		int leagueIndexChange = EventStarLeague.GetLeagueIndexChange(leagueIndex, position);

		// Rows are pooled, so a row that held the local player before must lose its
		// floatingScrollViewItem when reused for another player, and only the local row gains one.
		if (item.GetComponent<floatingScrollViewItem>() == null && isLocalPlayer) {
			item.AddComponent<floatingScrollViewItem>();
		}
		if (item.GetComponent<floatingScrollViewItem>() != null && !isLocalPlayer) {
			Destroy(item.GetComponent<floatingScrollViewItem>());
		}

		foreach (Transform child in allChildren) {
			if (child.name.Equals("Text - stars")) {
				child.GetComponent<Text>().text = data.star_count.ToString();
			}
			if (child.name.Equals("Text - Rank")) {
				child.GetComponent<Text>().text = position.ToString();
			}
			if (child.name.Equals("Text - pname")) {
				// The local row shows the stored name, not the name in the chart data.
				child.GetComponent<Text>().text = isLocalPlayer ? EventStarLeague.GetPlayerName() : data.player_name;
			}
			if (child.name.Equals("Text - pname") && isLocalPlayer) {
				playerNameItemText = child.GetComponent<Text>();
			}

			if (child.name.Equals("image - ItemBack")) {
				child.gameObject.SetActive(!isLocalPlayer);
			}
			if (child.name.Equals("image - ItemBack2")) {
				// useAlt is true, so ItemBack2 shows exactly for the local row, the opposite of
				// ItemBack.
				child.gameObject.SetActive(isLocalPlayer == useAlt);
			}

			if (child.name.Equals("LeagueTypeChange")) {
				child.gameObject.SetActive(leagueIndexChange != 0);
			}
			if (leagueIndexChange > 0) {
				if (child.name.Equals("Image - LeagueTypeChange")) {
					child.GetComponent<Image>().sprite = SpritesRef.instance.LeagueTrophySprites[leagueIndex - 1 + leagueIndexChange];
				}
				if (child.name.Equals("Image - ArrowUp")) {
					child.gameObject.SetActive(true);
				}
				if (child.name.Equals("Image - ArrowDown")) {
					child.gameObject.SetActive(false);
				}
			}
			if (leagueIndexChange < 0) {
				if (child.name.Equals("Image - LeagueTypeChange")) {
					child.GetComponent<Image>().sprite = SpritesRef.instance.LeagueTrophySprites[leagueIndex - 1 + leagueIndexChange];
				}
				if (child.name.Equals("Image - ArrowUp")) {
					child.gameObject.SetActive(false);
				}
				if (child.name.Equals("Image - ArrowDown")) {
					child.gameObject.SetActive(true);
				}
			}
			// Unlike the past chart, the row prize and change badges are not repositioned.
			if (child.name.Equals("PrizeParent")) {
				child.gameObject.SetActive(prize != null);
			}
			if (child.name.Equals("Text - PrizeText") && prize != null) {
				child.GetComponent<Text>().text = prize.Name;
			}
			if (child.name.Equals("Image - Prize") && prize != null) {
				child.GetComponent<Image>().sprite = prize.BoostSprite;
			}
		}
	}
}
/// <summary>
/// Keeps a row at its normal place in the scroll list but clamps its world y so it stays inside the
/// nearest ancestor named Viewport, letting the local player's row stick at the top or bottom edge.
/// </summary>
public class floatingScrollViewItem : MonoBehaviour {
	RectTransform recttransform;
	Vector3 topPos;
	Vector3 minPos;
	Vector3 localPos;

	/// <summary>
	/// Runs lazily from the first LateUpdate and captures the local position once. Bounds in
	/// viewport space are top = -h/2 and min = -vh + h/2 for row height h and viewport height vh.
	/// With vh 800 and h 100 these are -50 and -750, the row centres that keep the whole row
	/// between y 0 and -vh.
	/// </summary>
	public void Setup() {
		recttransform = GetComponent<RectTransform>();
		RectTransform viewport = null;
		RectTransform[] allParents = GetComponentsInParent<RectTransform>(true);
		for (int i = 0; i < allParents.Length; i++) {
			if (allParents[i].name.Equals("Viewport")) {
				viewport = allParents[i];
				break;
			}
		}
		localPos = recttransform.localPosition;
		float top = viewport.rect.height * 0.5f - recttransform.rect.height * 0.5f - viewport.rect.height * 0.5f;
		float min = -viewport.rect.height * 0.5f + recttransform.rect.height * 0.5f - viewport.rect.height * 0.5f;
		topPos = viewport.TransformPoint(new Vector3(0.0f, top, 0.0f));
		minPos = viewport.TransformPoint(new Vector3(0.0f, min, 0.0f));

		// Drawn last among its siblings so the pinned row covers rows scrolling under it.
		recttransform.SetAsLastSibling();
	}

	void LateUpdate() {
		if (recttransform == null) {
			Setup();
		}
		// The parent moves as the list scrolls, so the saved local position is converted to world
		// space each frame before clamping.
		Vector3 curLocalPos = recttransform.parent.TransformPoint(localPos);
		if (curLocalPos.y < minPos.y) {
			curLocalPos.y = minPos.y;
		}
		if (curLocalPos.y > topPos.y) {
			curLocalPos.y = topPos.y;
		}
		transform.position = curLocalPos;
	}

}
