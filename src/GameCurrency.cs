/*
 * Shows the coin amount stored in PlayerPrefs under Keys.Currency. Show refreshes the text before
 * revealing the display, and UpdateAmount can be called again whenever the stored amount changes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The coin counter shown over the hearts panel.
/// </summary>
public class GameCurrency : MonoBehaviour
{
    public static GameCurrency instance;

    public GameObject Display;
    public Text AmountText;

    void Awake()
    {
        instance = this;
    }

    public void UpdateAmount()
    {
        AmountText.text = PlayerPrefs.GetInt(Keys.Currency).ToString();
    }

    public void Show()
    {
        UpdateAmount();
        Display.SetActive(true);
    }

    public void Hide()
    {
        Display.SetActive(false);
    }
}
