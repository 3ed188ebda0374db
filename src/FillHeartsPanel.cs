/*
 * Sells a refill of lives for coins stored under the PlayerPrefs key cur, at the first IAPPanel
 * amount. If the player is short, it hides and opens IAPPanel, linking the two panels. A purchase
 * deducts the price, adds lives, runs the caller's action and refreshes the currency displays.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FillHeartsPanel : MenuPanel, IManageStart {
	public static FillHeartsPanel instance;
	public Text PriceText;
	/// <summary>
	/// Taken from IAPPanel.iapAmounts[0] in ManageStart.
	/// </summary>
	int price;
	Action OnBuyAction;
	private bool referance = false;

	public override string ToString() {
		return gameObject.name;
	}

	public int Priority() {
		return 0;
	}

	public void ManageStart() {
		Startt();
	}

	private void Startt() {
		SetReferance();
		instance = this;

		price = IAPPanel.iapAmounts[0];
		PriceText.text = "Only "+ price;
	}

	/// <summary>
	/// Guarded by referance, so the name search and listener binding run at most once.
	/// </summary>
	private void SetReferance() {
		if (referance) {
			return;
		}
		referance = true;

		Transform[] allChildren = GetComponentsInChildren<Transform>(true);
		foreach (Transform child in allChildren) {
			if (child.name.Equals("Text - price")) {
				PriceText = child.GetComponent<Text>();
			}

			if (child.name.Equals("Button - Exit")) {
				child.GetComponent<Button>().onClick.RemoveAllListeners();
			}
			if (child.name.Equals("Button - Exit")) {
				child.GetComponent<Button>().onClick.AddListener(() => OnClickClosePanel());
			}

			if (child.name.Equals("Button - Buy")) {
				child.GetComponent<Button>().onClick.RemoveAllListeners();
			}
			if (child.name.Equals("Button - Buy")) {
				child.GetComponent<Button>().onClick.AddListener(() => OnClickBuy());
			}
		}
	}

	public void OnClickBuy() {
		// Taps are ignored while the panel is moving.
		if (IsMoving) {
			return;
		}
		Audio.instance.playSound("Click", 0.05f);
		int cur = PlayerPrefs.GetInt("cur");
		if (price > cur) {
			// When IAPPanel.CanShow is false, a short balance does nothing.
			if (IAPPanel.CanShow()) {
				PanelShowMeAfterClose = IAPPanel.instance;
				IAPPanel.instance.ShowAfterClose = this;
				Hide();
				IAPPanel.instance.Show();
			}
		} else {
			// The deduction is saved before OnBuy adds lives and runs the caller's action.
			cur -= price;
			PlayerPrefs.SetInt("cur", cur);
			OnBuy();
			GameCurrency.instance.UpdateAmount();
			GameCurrency.instance.Hide();
			
			if (Common.instance != null) {
				Common.instance.RefreshCurrency(-price, false);
			}
			Hide();
		}
	}

	/// <summary>
	/// With a panel given, the two are linked through PanelShowMeAfterClose and ShowAfterClose; the
	/// action is kept for a later purchase.
	/// </summary>
	public void ShowWithAction(Action action, MenuPanel panel) {
		if (panel != null) {
			panel.PanelShowMeAfterClose = this;
			ShowAfterClose = panel;
		}
		OnBuyAction = action;
		Show();
	}

	void OnBuy() {
		Hide();
		LivesManager.AddLives();
		OnBuyAction();
	}

	public override void Hide() {
		base.Hide();
		GameCurrency.instance.Hide();
	}

	/// <summary>
	/// The currency display is shown once entry finishes and is hidden again by Hide.
	/// </summary>
	public override void OnFinishEnter() {
		GameCurrency.instance.Show();
	}
}
