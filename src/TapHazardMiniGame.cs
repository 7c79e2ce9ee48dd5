/*
 * Runs a ten-second tapping round: a coroutine spawns hazards while Update advances Timer and
 * shrinks TimeBar. Each tapped hazard is destroyed and added to scoreCount. When Timer reaches 10,
 * the coroutine divides hits by spawns and either passes that ratio to LevelScript or resets the
 * player's flags, then plays "Leave".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TouchScript.Gestures;
using UnityEngine.UI;

public class TapHazardMiniGame : MonoBehaviour
{
    public int Difficulty = 1;

    public GameObject hazard;
    public Vector3 spawnValues;
    public int hazardCount;
    public float spawnWait;

    public float Timer;
    public GameObject TimeBar;

    public int scoreCount;
    public Text countText;

    void Start()
    {
        StartCoroutine(SpawnWaves());

    }
    IEnumerator SpawnWaves()
    {
        while (Timer < 10)
        {
            Vector3 spawnPosition = new Vector3(UnityEngine.Random.Range(-spawnValues.x, spawnValues.x), 6, spawnValues.z);
            Quaternion spawnRotation = Quaternion.identity;
            GameObject obs = Instantiate(hazard, spawnPosition, spawnRotation, transform);

            // Each handler captures its own obs, so a tap destroys only that hazard.
            obs.GetComponent<TapGesture>().Tapped += (s, e) => {
                Destroy(obs);
                scoreCount++;
                countText.text = "" + scoreCount;
            };

            // Spawn count, used as the ratio's denominator.
            hazardCount++;

            // The wait drops 0.1s per Difficulty level, within 0 to spawnWait; spawnWait 1 and
            // Difficulty 3 give 0.7s.
            yield return new WaitForSeconds(Mathf.Clamp(spawnWait - .1f * Difficulty, 0f, spawnWait));
        }

        // For example, 6 hits of 10 spawned gives 0.6, which passes.
        if (1.0f * scoreCount / hazardCount >= 0.5f)
        {
            PlayerScript.instance.PlaySound(SoundList.instance.achievement);
            LevelScript.instance.GiveItemFromMiniGame((1.0f * scoreCount / hazardCount));
        }
        else
        {
            LevelScript.instance.inMiniGame = false;
            PlayerScript.instance.FreezeChar = false;
            PlayerScript.instance.Jumpable = true;
        }
        //play Leave anim
        GetComponent<Animator>().Play("Leave");
        Destroy(gameObject, GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
    }


    void Update()
    {
        if (Timer < 10)
        {
            Timer += Time.deltaTime;
        }
        var temp = TimeBar.GetComponent<RectTransform>().sizeDelta;
       // Width goes from 420 at Timer 0 to 210 at 5 and 0 at 10.
       TimeBar.GetComponent<RectTransform>().sizeDelta = new Vector2(420f*Mathf.Abs (10f-Timer)/10f,temp.y);
    }
}
