/*
 * Holds the weapon and body catalogues and hands out copies of their entries, picked by code or at
 * random within a rarity. getWeapon builds a list of candidates, and SetWeaponInList copies one of
 * them into a new WeaponScript. RandomWeaponByRarity draws a rarity before calling getWeapon, and
 * ToJSON writes both lists to a file.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class WeaponList {
	public List<WeaponScript> Weapons;
	public List<WeaponScript> Bodys;

	/// <summary>
	/// Returns the index of the first entry equal to b on Name, Code, Atk, Def and Difficulty, or
	/// -1; other fields are not compared.
	/// </summary>
	public static int Find(List<WeaponScript> list,WeaponScript b)
	{
		for (int i = 0; i < list.Count; i++)
		{
			if (
				list[i].Name == b.Name &&
				list[i].Code == b.Code &&
				list[i].Atk == b.Atk &&
				list[i].Def == b.Def &&
				list[i].Difficulty == b.Difficulty			
			)
			{
				return i;
			}
		}
		return -1;
	}

	public WeaponScript getWeapon(){
		// Rarity -1 and an empty type mean any rarity from both lists, without the first entry of
		// each.
		return getWeapon (-1, string.Empty);
	}

	/// <summary>
	/// Searches both lists without the first entry of each; the result is an empty WeaponScript when
	/// the code is not found.
	/// </summary>
	public WeaponScript getWeapon(string code){
		List<WeaponScript> Weap = new List<WeaponScript> ();
		Weap.AddRange (Weapons.GetRange (1, Weapons.Count - 1));
		Weap.AddRange (Bodys.GetRange (1, Bodys.Count - 1));
		return SetWeaponInList (code, Weap);
	}

	public WeaponScript getWeapon(int rarity,string type){
		List<WeaponScript> Weap = new List<WeaponScript> ();
		// "weapon" or "body" keeps index 0 of that list; any other type skips index 0 of both
		// lists.
		if (type == "weapon") {
			Weap.AddRange (Weapons);
		} else if(type == "body") {
			Weap.AddRange (Bodys);
		} else {
			Weap.AddRange (Weapons.GetRange (1, Weapons.Count - 1));
			Weap.AddRange (Bodys.GetRange (1, Bodys.Count - 1));
		}
		if (rarity != -1) {
			// Removes from the end so RemoveAt does not shift entries still to be checked.
			for (int i = Weap.Count - 1; i >= 0; i--) {
				if (Weap [i].Rarity != rarity) {
					Weap.RemoveAt (i);
				}
			}
		}
		return SetWeaponInList (string.Empty, Weap);
	}

	public WeaponScript SetWeaponInList(string code,List<WeaponScript> list){
		WeaponScript newWP = new WeaponScript ();
		if (list.Count > 0) {
			foreach (WeaponScript weapon in list) {
				// An empty code is replaced by a random entry's code on the first pass, so the
				// result copies the first entry with that code; an empty list or unmatched code
				// returns a blank WeaponScript.
				if (code == string.Empty) {
					int idx = Random.Range (0, list.Count);
					code = list [idx].Code;
				}
				if (weapon.Code == code) {
					newWP.Name = weapon.Name;
					newWP.Code = weapon.Code;
					newWP.Atk = weapon.Atk;
					newWP.Def = weapon.Def;
					newWP.BonusAtk = weapon.BonusAtk;
					newWP.Crit = weapon.Crit;
					newWP.AttackType = weapon.AttackType;
					newWP.Rarity = weapon.Rarity;
					newWP.Type = weapon.Type;
					newWP.Collection = weapon.Collection;
					newWP.Part = weapon.Part;
					newWP.Difficulty = weapon.Difficulty;
					break;
				}
			}
		}
		return newWP;
	}

	public WeaponScript RandomWeaponByRarity(){
		int r = 1;
		// The int Range excludes 1001, so chance runs from 0 to 1000: 601 values give 1, 300 give
		// 2, 79 give 3, 16 give 4, 4 give 5 and only 1000 gives 6; for example 985 gives 4.
		int chance = Random.Range (0, 1001);
		if (chance == 1000) {
			r = 6; //MYSTERIOUS
		} else if (chance >= 996) {
			r = 5; //LEGENDARY
		} else if (chance >= 980) {
			r = 4; //SPECIAL
		} else if (chance >= 901) {
			r = 3; //RARE
		} else if (chance >= 601) {
			r = 2; //UNCOMMON
		} else if (chance >= 0) {
			r = 1; //COMMON
		}
		Debug.Log ("Chance=" + chance+ "|rarity=" + r);
		return getWeapon (r, string.Empty);
	}

	public WeaponScript RandomWeaponByRarity(int min){
		int r;
		int chance;
		// Draws again until the rarity is at least min; for example, min 3 redraws every chance
		// below 901.
		do {
			r = 1;
			chance = Random.Range (0, 1001);
			if (chance == 1000) {
				r = 6; //MYSTERIOUS
			} else if (chance >= 996) {
				r = 5; //LEGENDARY
			} else if (chance >= 980) {
				r = 4; //SPECIAL
			} else if (chance >= 901) {
				r = 3; //RARE
			} else if (chance >= 601) {
				r = 2; //UNCOMMON
			} else if (chance >= 0) {
				r = 1; //COMMON
			}
		} while (r < min);
		Debug.Log ("Chance=" + chance+ "|rarity=" + r);
		return getWeapon (r, string.Empty);
	}

	public void ToJSON(){
		// Serializes both public lists with JsonUtility and overwrites the file at the path from
		// GameFunction.getPath.
		System.IO.File.WriteAllText(GameFunction.getPath("Equipment/Equipments.json"),JsonUtility.ToJson(this));
	}
}
