/*
 * Holds one equipment item's stats and moves it in and out of the shared inventory, equips it into
 * the player's weapon or body slot, and runs a timed touch challenge that damages a boss. Equip
 * and UnEquip show or hide the scene objects that WeaponSprite registered under this item's Code.
 * CheckAttack is a coroutine: it slows the player and music, runs the TAP, RUB or SWIPE challenge
 * chosen by AttackType, turns the result into damage, then restores normal play. The gesture
 * handlers feed the challenge loops only through the Attacked and AttackedValue fields.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

[System.Serializable]
public class WeaponScript 
{
	public string Name;
	public string Code;
	public int Atk = 0;
	public int BonusAtk = 0;
	public int Crit = 0;
	public int Def = 0;
	
	public string AttackType;

	public int Rarity;
	public string Type;
	
	public string Collection;	//系列
	public string Part;			//裝備在哪裡 (武器/防具)

	public int Difficulty = 1;
	public int UseTime = 1;

	/// <summary>
	/// Attacked is set by tappedHandler in the TAP challenge; AttackedValue counts rub events in
	/// RUB, and in SWIPE holds the last swipe direction (0 to 3) or -1 when none is waiting.
	/// </summary>
	bool Attacked = false;
    int  AttackedValue = 0;

	public void AddInventory(){
		GameFunction.instance.Inventory.Add(this);

		if(GameFunction.instance.userSignedIn){
			// Any Part other than "Weapon" earns the body achievement, and only while the user is
			// signed in.
			if(Part == "Weapon") GameFunction.GiveAchievement("YOUR_WEAPON_ACHIEVEMENT_ID");
			else GameFunction.GiveAchievement("YOUR_BODY_ACHIEVEMENT_ID");
		}
	}
	
	public void RemoveInventory(){
		// An equipped item falls back to the first entry of the matching list before it leaves the
		// inventory, so the slot is never left pointing at a removed item.
		if(PlayerScript.instance.Weapon == this){
			UnEquip();
			GameFunction.instance.Weaponlist.Weapons[0].Equip();
		}
		if(PlayerScript.instance.Body == this){
			UnEquip();
			GameFunction.instance.Weaponlist.Bodys[0].Equip();
		}
		
		GameFunction.instance.Inventory.Remove(this);
	}
	
	/// <summary>
	/// Unequipping the slot's current item first leaves only the new item's objects visible; the
	/// stat is replaced, not added. A Part other than Weapon or Body changes no slot but still
	/// shows its objects.
	/// </summary>
	public void Equip(){
		if(Part == "Weapon"){
			PlayerScript.instance.Weapon.UnEquip();
			GameFunction.instance.Atk = Atk;
			PlayerScript.instance.Weapon = this;
		}
		else if(Part == "Body"){
			PlayerScript.instance.Body.UnEquip();
			GameFunction.instance.Def = Def;
			PlayerScript.instance.Body = this;
		}
		// Code must already be a key registered by a WeaponSprite, or the lookup throws; null
		// entries are skipped.
		foreach(GameObject sprite in WeaponSprite.sprites[Code]){
			if(sprite!=null)
				sprite.SetActive(true);
		}
	}

	public void UnEquip(){
		foreach(GameObject sprite in WeaponSprite.sprites[Code]){
			if(sprite!=null)
				sprite.SetActive(false);
		}
	}

	public IEnumerator CheckAttack(Transform target, BossScript bossScript)
	{
        // Waits one preset delay, then until the player has moved right of x = -2 before the
        // challenge begins.
        yield return GameFunction.WaitTime[0];
        while (PlayerScript.instance.transform.position.x < -2f) yield return null;
		// The player stays invincible and unable to jump for the whole challenge; both are
		// restored after damage is applied.
		PlayerScript.instance.invincible = true;
		PlayerScript.instance.Jumpable = false;

        GameObject.Find("Boy").GetComponent<Animator>().Play("Attack");
        GameObject.Find("Boy").GetComponent<Animator>().speed = 0.2f;

        PlayerScript.instance.moveSpeed /= 10;
        // Lowers music pitch by 0.05 per frame, so from 1.0 it takes 10 frames to reach 0.5.
        while (MenuScript.instance.audioSource.pitch > 0.5f)
        {
            MenuScript.instance.audioSource.pitch -= 0.05f;
            yield return null;
        }

		PlayerScript.instance.FreezeChar = true;


        // If AttackType matches no branch, Dmg stays 0 and no damage is dealt.
        int Dmg = 0;
        Transform sprite = GameFunction.instance.DmgSprite;

        if (AttackType == "TAP")
        {
            GameObject TapCircle_OUT = GameObject.Instantiate(GameFunction.instance.TapSprite, new Vector3(0, 2, -2), Quaternion.identity);
            GameObject TapCircle_IN = GameObject.Instantiate(GameFunction.instance.TapSprite, new Vector3(0, 2, -2), Quaternion.identity);
            // Only the outer circle takes taps; the inner one marks the target size.
            TapCircle_IN.GetComponent<CircleCollider2D>().enabled = false;

            iTween.ScaleFrom(TapCircle_IN, new Vector3(0, 0, 0), 0.2f);
            TapCircle_OUT.transform.localScale = new Vector3(TapCircle_OUT.transform.localScale.x * 3, TapCircle_OUT.transform.localScale.y*3, TapCircle_OUT.transform.localScale.z); 

            TapCircle_OUT.GetComponent<TouchScript.Gestures.TapGesture>().Tapped += tappedHandler;

            Attacked = false;
            // The outer circle starts at three times size and shrinks linearly over 2.5 - 0.5 ×
            // Difficulty seconds: Difficulty 1 gives 2 s, Difficulty 3 gives 1 s.
            iTween.ScaleTo(TapCircle_OUT, iTween.Hash("x", TapCircle_IN.transform.lossyScale.x, "y", TapCircle_IN.transform.lossyScale.y, "time", 2.5f - 0.5f * Difficulty, "easetype", iTween.EaseType.linear));

            // Ends on a tap or once the outer circle reaches the inner one's size.
            while (TapCircle_OUT.transform.localScale.x > TapCircle_IN.transform.localScale.x && !Attacked)
            {
                yield return null;
            }
            TapCircle_OUT.GetComponent<TouchScript.Gestures.TapGesture>().Tapped -= tappedHandler;
           
            // The gap between the two scales picks the bonus: under 0.1 adds all of Crit, under
            // 0.5 adds 40%, under 1 adds 20%, floored. With Crit 10 and a gap of 0.3, Dmg gains 4.
            // Without a tap, Dmg stays 0.
            if (Attacked)
            {
                Dmg = Atk + GameFunction.instance.AtkBonus;
                if (Vector3.Distance(TapCircle_IN.transform.localScale, TapCircle_OUT.transform.localScale) < 0.1f)
                {
                    Dmg += Crit;
                    sprite = GameFunction.instance.PerfectSprite;
                }
                else if (Vector3.Distance(TapCircle_IN.transform.localScale, TapCircle_OUT.transform.localScale) < 0.5f)
                {
                    Dmg += Mathf.FloorToInt(Crit * 0.4f);
                    sprite = GameFunction.instance.GreatSprite;
                }
                else if (Vector3.Distance(TapCircle_IN.transform.localScale, TapCircle_OUT.transform.localScale) < 1f)
                {
                    Dmg += Mathf.FloorToInt(Crit * 0.2f);
                    sprite = GameFunction.instance.GoodSprite;
                }
            }
            GameObject.Destroy(TapCircle_IN);
            GameObject.Destroy(TapCircle_OUT);

        }

        if (AttackType == "RUB")
        {
            PlayerScript.instance.PlaySound(SoundList.instance.eraser);
            GameObject EraseArea = GameObject.Instantiate(GameFunction.instance.RubSprite, new Vector3(0, 2, -1), Quaternion.identity);

            EraseArea.GetComponent<TouchScript.Gestures.TransformGesture>().Transformed += moveHandler;
             
            int maxValue = 0;
            float timePassed = 0f;

            AttackedValue = 0;

            // Difficulty 1 gives 3 - 0.1 = 2.9 seconds; the clamp keeps it between 0 and 3.
            float maxTime = Mathf.Clamp(3f - (Difficulty / 10f), 0, 3);

            while (timePassed < maxTime)
            {
                Image TimeBar = EraseArea.transform.Find("TimeCanvas").Find("TimeBar").GetComponent<Image>();
                TimeBar.fillAmount = 1f - (timePassed / maxTime);
                timePassed += Time.deltaTime;
                // maxValue counts frames, so AttackedValue / maxValue is the share of frames in
                // which rubbing was reported.
                maxValue++;
                yield return null;
            }

            EraseArea.GetComponent<TouchScript.Gestures.TransformGesture>().Transformed -= moveHandler;
            Debug.Log("Erased" + AttackedValue + "Max" + maxValue);
            // With 120 rub events over 200 frames and Crit 10, the ratio is 0.6 and the bonus is
            // 6. The sprite stays DmgSprite, because each tier needs strictly more than its
            // threshold.
            Dmg = Atk + GameFunction.instance.AtkBonus + Mathf.RoundToInt((float)AttackedValue / maxValue * Crit);
            sprite = GameFunction.instance.DmgSprite;
            if ((float)AttackedValue / maxValue > 0.8f)
                sprite = GameFunction.instance.PerfectSprite;
            else if ((float)AttackedValue / maxValue > 0.7f)
                sprite = GameFunction.instance.GreatSprite;
            else if ((float)AttackedValue / maxValue > 0.6f)
                sprite = GameFunction.instance.GoodSprite;

            GameObject.Destroy(EraseArea);
        }

        if (AttackType == "SWIPE")
        {
            // Difficulty 1 gives 3 arrows, spaced evenly from x = -2.5 to 2.5.
            int numArrows = 2 + Difficulty;

            GameObject[] arrows = new GameObject[numArrows];
            int[] direction = new int[numArrows];

            for(int i=0; i<numArrows; i++)
            {
                // Range with ints excludes the upper bound, giving 0 to 3; the arrow is turned 90°
                // per step, matching the codes swipeHandler assigns.
                direction[i] = UnityEngine.Random.Range(0, 4);
                arrows[i] = GameObject.Instantiate(GameFunction.instance.SwipeSprite, new Vector3(-2.5f + (5f * i / (numArrows-1)), 2, 0), Quaternion.AngleAxis(90 * direction[i], Vector3.forward));
                iTween.PunchPosition(arrows[i], new Vector3(UnityEngine.Random.Range(1, 1.5f), UnityEngine.Random.Range(1, 1.5f), UnityEngine.Random.Range(1, 1.5f)), 0.5f);
            }

            Camera.main.gameObject.GetComponent<TouchScript.Gestures.FlickGesture>().Flicked += swipeHandler;
            // Enabling the fullscreen layer lets a flick anywhere on screen register; both steps
            // are undone after the loop.
            Camera.main.gameObject.GetComponent<TouchScript.Layers.FullscreenLayer>().enabled = true;

            float timePassed = 0f;
            int correct = 0;
            int round = 0;
            AttackedValue = -1;
            // All arrows share 2 seconds; any arrow not swiped in time counts as wrong. Each frame
            // judges at most one waiting swipe against the current arrow, then clears it to -1.
            while (timePassed < 2f && round < numArrows)
            {
                timePassed += Time.deltaTime;
                if (AttackedValue != -1)
                {
                    Debug.Log("Correct:" + direction[round] + " Swipe:" + AttackedValue);
                    if (AttackedValue == direction[round])
                    {
                        correct++;
                        arrows[round].GetComponent<SpriteRenderer>().color = Color.green;
                        PlayerScript.instance.PlaySound(SoundList.instance.correct);
                    }
                    else {
                        arrows[round].GetComponent<SpriteRenderer>().color = Color.red;
                        PlayerScript.instance.PlaySound(SoundList.instance.miss);
                    }
                    round++;
                    AttackedValue = -1;
                }
                yield return null;
            }


            Debug.Log("Correct" + correct + "/" + numArrows);
            Camera.main.gameObject.GetComponent<TouchScript.Gestures.FlickGesture>().Flicked -= swipeHandler;
            Camera.main.gameObject.GetComponent<TouchScript.Layers.FullscreenLayer>().enabled = false;
            // With 2 of 3 correct and Crit 9, the bonus is 6 and the ratio 0.667 earns
            // GreatSprite; no correct swipe gives 0 damage, all correct give full Crit.
            if (correct < numArrows)
            {

                Dmg = Atk + GameFunction.instance.AtkBonus + Mathf.RoundToInt((float)correct / numArrows * Crit);
                if (correct == 0)
                {
                    Dmg = 0;                    
                }
                if ((1f * correct/numArrows) >= 0.66f)
                    sprite = GameFunction.instance.GreatSprite;
                else if ((1f*correct/numArrows) >= 0.33f)
                    sprite = GameFunction.instance.GoodSprite;
                else sprite = GameFunction.instance.DmgSprite;
                
            }
            else {
                Dmg = Atk + GameFunction.instance.AtkBonus + Crit;
                sprite = GameFunction.instance.PerfectSprite;
            }

            for (int i = 0; i < numArrows; i++)
                GameObject.Destroy(arrows[i]);

        }

        // Only positive damage shakes the target, shows the number, adds to the score and lowers
        // the boss's HP.
        if (Dmg > 0)
        {
			iTween.PunchRotation(target.gameObject, new Vector3(0, 0, Dmg*10), 1);

            sprite.gameObject.SetActive(true);
            sprite.GetComponentInChildren<Text>().text = Dmg.ToString();

            PlayerScript.instance.PlaySound(SoundList.instance.punch);
            LevelScript.instance.Score += Dmg;

            bossScript.HPLeft -= Dmg;
        }

        PlayerScript.instance.invincible = false;
        PlayerScript.instance.Jumpable = true;

        PlayerScript.instance.FreezeChar = false;
        

        PlayerScript.instance.resetSpeed();
        
        GameObject.Find("Boy").GetComponent<Animator>().speed = 1f;

        MenuScript.instance.audioSource.pitch = 1f;

        // The attack flag is cleared before waiting on the damage popup, so play resumes while the
        // popup finishes.
        LevelScript.instance.inAttacking = false;
        if (Dmg > 0)
        {
            // Waits until the popup's first animator layer has played once through, then hides it.
            while (sprite.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
                yield return null;
        }
        sprite.gameObject.SetActive(false);
    }

	
	public GameObject getShowContainer(Transform parent){
        GameObject itemcontainer = MenuScript.instance.ItemContainerUI;
        GameObject Container = GameObject.Instantiate(itemcontainer, Vector3.zero, Quaternion.identity, parent);
		GameObject Item = Resources.Load("Equipment/ShowUI/"+Code) as GameObject;


        GameObject item = GameObject.Instantiate(Item, Vector3.zero, Quaternion.identity, Container.transform);
        item.transform.localPosition = new Vector3(-200f, 0, 0f);
        item.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
        Container.transform.Find("ItemNameTxt").GetComponent<Text>().text = Name + " (" + Part + ")";
		// Shows the damage range from Atk to Atk + Crit, the bounds CheckAttack reaches before
		// AtkBonus.
		Container.transform.Find("ItemAtkTxt").GetComponent<Text>().text = Atk.ToString() + " - " + (Atk + Crit).ToString();
		Container.transform.Find("ItemDefTxt").GetComponent<Text>().text = Def.ToString();
		Container.transform.Find("ItemColTxt").GetComponent<Text>().text = Collection;
		Container.transform.Find("ItemRarTxt").GetComponent<Text>().text = Rarity.ToString();
		if(Part == "Weapon")
			Container.transform.Find("ItemDifTxt").GetComponent<Text>().text =AttackType + " " + GameFunction.ToRoman(Difficulty);
		else Container.transform.Find("ItemDifTxt").GetComponent<Text>().text = "WEAR";

        return Container;
	}
	
	/// <summary>
	/// Returns null when no prefab exists for Code, so callers must check the result.
	/// </summary>
	public GameObject getButton(Transform parent, UnityAction call){
		GameObject ItemSprite = Resources.Load("Equipment/ShowUI/"+Code) as GameObject;
        GameObject Container = null;
        if (ItemSprite != null) {
            Container = GameObject.Instantiate(ItemSprite, Vector3.zero, Quaternion.identity, parent);
            Container.GetComponent<Button>().onClick.AddListener(call);
        }
		return Container;
	}

    public int getGoldenDustCoin()
    {
        // Rarity 3, Atk 5 and Def 2 give 10·3·30 + 50 + 20 = 970.
        return 10 * Rarity * (10 * Rarity) + 10 * Atk + 10 * Def;
    }

    public int getGoldenDustGem()
    {
        // Rarity cubed: Rarity 3 gives 27.
        return Rarity * Rarity * Rarity;
    }



    void tappedHandler(object sender, System.EventArgs e)
    {
        Attacked = true;
    }

    /// <summary>
    /// Each Transformed event counts once; the eraser sound is only restarted when the player's
    /// audio is silent, so it is not cut off.
    /// </summary>
    void moveHandler(object sender, System.EventArgs e)
    {
        AttackedValue++;

        if(!PlayerScript.instance.GetComponent<AudioSource>().isPlaying)
            PlayerScript.instance.PlaySound(SoundList.instance.eraser);
    }

    void swipeHandler(object sender, System.EventArgs e)
    {
        var gesture = sender as TouchScript.Gestures.FlickGesture;
        Vector3 before = new Vector3(gesture.PreviousScreenPosition.x, gesture.PreviousScreenPosition.y,0);
        Vector3 after = new Vector3(gesture.ScreenPosition.x, gesture.ScreenPosition.y,0);
        Vector3 delta = after - before;

        // The dominant axis of the last movement picks the direction: left 0, down 1, right 2, up
        // 3. Equal magnitudes leave AttackedValue unchanged, so no swipe is judged.
        if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
        {
            if (delta.x > 0)
                AttackedValue = 2;
            else
                AttackedValue = 0;
        }
        else if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x))
        {
            if (delta.y > 0)
                AttackedValue = 3;
            else
                AttackedValue = 1;
        }
    }

}
