/*
 * Menu panel for leaving the game. On start it stores itself as the shared static instance and
 * wires four child buttons, found by exact name, to closing the panel, showing an interstitial ad,
 * quitting the app, or forwarding to the rate-us panel. Before a listener is added, the listeners
 * added from code on that button are cleared, so running setup again cannot stack handlers.
 */
using UnityEngine;
using UnityEngine.UI;
 
public class ExitGamePanel : MenuPanel, IManageStart
{
    /// <summary>
    /// Null until ManageStart runs on this panel.
    /// </summary>
    public static ExitGamePanel instance;
    /// <summary>
    /// Set on the first SetReferance call, so button wiring happens once per object.
    /// </summary>
    bool referance = false;
    public ExitGamePanel()
    {
    }
    #region CallFunction
    public void MoreGames()
    {
        AdsManager.ShowInterstetial();
    }

    public void ExitGame()
    {
        Application.Quit();
    }
    #endregion

    #region ManageStart
    public void ManageStart()
    {
        instance = this;
        SetReferance();
    }

    public int Priority()
    {
        return 0;
    }

    void SetReferance()
    {
        if (referance)
            return;
        referance = true;
        // Passing true also returns inactive children, so buttons under hidden objects are still
        // wired.
        var listTransform = gameObject.GetComponentsInChildren<Transform>(true);

        foreach (var item in listTransform)
        {
            // Click button close.
            if (item.name.Equals("Button - Exit"))
            {
                item.GetComponent<Button>().onClick.RemoveAllListeners();
            }
            if (item.name.Equals("Button - Exit"))
            {
                item.GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnClickClosePanel();
                });
            }

            // MoreGames
            if (item.name.Equals("Button - MoreGames"))
            {
                item.GetComponent<Button>().onClick.RemoveAllListeners();
            }
            if (item.name.Equals("Button - MoreGames"))
            {
                item.GetComponent<Button>().onClick.AddListener(() =>
                {
                    MoreGames();
                });
            }
            // ExitGame
            if (item.name.Equals("Button - ExitGame"))
            {
                item.GetComponent<Button>().onClick.RemoveAllListeners();
            }
            if (item.name.Equals("Button - ExitGame"))
            {
                item.GetComponent<Button>().onClick.AddListener(() =>
                {
                    ExitGame();
                });
            }

            // Rate Us
            if (item.name.Equals("Button - RateUs"))
            {
                item.GetComponent<Button>().onClick.RemoveAllListeners();
            }
            if (item.name.Equals("Button - RateUs"))
            {
                item.GetComponent<Button>().onClick.AddListener(() =>
                {
                    // The instance is read at click time, so RateUsPanel only needs to be started
                    // before the click.
                    RateUsPanel.instance.RateUsOnClick();
                });
            }
        }
    }
    #endregion
}
