/*
 * Binds the menu room's scene objects to menu actions when the scene starts, using gesture events.
 * Each tap opens its panel on the MenuScript found on the object named "GAME", but only while the
 * static MenuScript.isWindowOpen is false. Taps therefore do nothing while a window is already
 * open. Two long presses grant items or currency, and only in development builds.
 */
using UnityEngine;
using TouchScript.Gestures;

public class MenuClickScript : MonoBehaviour {

    private MenuScript menuScript;

    /// <summary>
    /// Each assigned object needs a TapGesture, and Closet and Radio also need a LongPressGesture.
    /// Otherwise GetComponent returns null and Start throws when subscribing.
    /// </summary>
    public GameObject Window, Bed, Closet, Board, Radio, Table;

    // Use this for initialization
    void Start ()
    {
        // Start throws if no object named "GAME" exists or it has no MenuScript.
        menuScript = GameObject.Find("GAME").GetComponent<MenuScript>();

        Window.GetComponent<TapGesture>().Tapped += (sender, e) => {
            if (!MenuScript.isWindowOpen)
                menuScript.openRun();
        };
        Bed.GetComponent<TapGesture>().Tapped += (sender, e) => {
            if (!MenuScript.isWindowOpen)
                menuScript.openBoss();
        };
        Closet.GetComponent<TapGesture>().Tapped += (sender, e) => {
            if (!MenuScript.isWindowOpen)
                menuScript.openInventory(true);
        };
        Closet.GetComponent<LongPressGesture>().LongPressed += (sender, e) => {
            // A developer's shortcut: a free piece in a development build only.
            if (!Debug.isDebugBuild)
                return;
            // Unlike the taps, this handler does not check isWindowOpen, so the item screen can
            // appear over an open window.
            WeaponScript ws = GameFunction.instance.Weaponlist.RandomWeaponByRarity();
            ws.AddInventory();
            MenuScript.instance.ShowItemScreen(ws);
        };
        Board.GetComponent<TapGesture>().Tapped += (sender, e) => {
            if (!MenuScript.isWindowOpen)
                menuScript.openLeaderBoard();
        };
        Radio.GetComponent<TapGesture>().Tapped += (sender, e) => {
            if (!MenuScript.isWindowOpen)
                menuScript.openStore(true);
        };
        Radio.GetComponent<LongPressGesture>().LongPressed += (sender, e) =>
        {
            // A developer's shortcut: coins, gems and every piece in a development build only.
            if (!Debug.isDebugBuild)
                return;
            GameFunction.instance.Gem += 10000;
            GameFunction.instance.Coin += 10000;
            // Both counters are refreshed in the UI after being changed directly.
            menuScript.setCoinUI();
            menuScript.setGemUI();
            // Every entry in Weapons and Bodys is added on each long press, so repeated presses
            // call AddInventory again for the same entries.
            for (int i = 0; i < GameFunction.instance.Weaponlist.Weapons.Count; i++)
            {
                GameFunction.instance.Weaponlist.Weapons[i].AddInventory();
            }
            for (int j = 0; j < GameFunction.instance.Weaponlist.Bodys.Count; j++)
            {
                GameFunction.instance.Weaponlist.Bodys[j].AddInventory();
            }
        };

        Table.GetComponent<TapGesture>().Tapped += (sender, e) =>
        {
            if (!MenuScript.isWindowOpen)
                menuScript.openStatus(true);
        };
    }
}
