using System.Collections;
using UnityEngine;
using TouchScript.Gestures;
using UnityEngine.UI;

public class MiniGame3 : MonoBehaviour
{
    // The wheel's colours, spelled as BallScript spells them: cTop on its upper half, cBot on its lower.
    public string cTop = "Red", cBot = "Brown";

    public Transform Wheel;
    public GameObject ball;
    public float spawnY = 5f;
    public float spawnWait = 1f;
    public int ballCount;

    public float Timer;

    public int scoreCount;
    public Text countText;

    void Start()
    {
        // A tap turns the wheel half round, bringing the other colour up.
        Wheel.GetComponent<TapGesture>().Tapped += (s, e) =>
        {
            Wheel.Rotate(new Vector3(0, 0, 180));
            string top = cTop;
            cTop = cBot;
            cBot = top;
        };
        StartCoroutine(SpawnBalls());
    }

    IEnumerator SpawnBalls()
    {
        while (Timer < 10)
        {
            // Each ball comes from above or below the wheel; BallScript moves it there.
            float y = Random.Range(0, 2) == 0 ? spawnY : -spawnY;
            Instantiate(ball, Wheel.position + new Vector3(0, y, 0), Quaternion.identity, transform);
            ballCount++;
            yield return new WaitForSeconds(spawnWait);
        }

        // Ends as TapHazardMiniGame does: half of the balls or more scored gives an item.
        if (1.0f * scoreCount / ballCount >= 0.5f)
        {
            PlayerScript.instance.PlaySound(SoundList.instance.achievement);
            LevelScript.instance.GiveItemFromMiniGame((1.0f * scoreCount / ballCount));
        }
        else
        {
            LevelScript.instance.inMiniGame = false;
            PlayerScript.instance.FreezeChar = false;
            PlayerScript.instance.Jumpable = true;
        }
        // The wheel and the balls go with the game.
        GetComponent<Animator>().Play("Leave");
        Destroy(gameObject, GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
    }

    void Update()
    {
        if (Timer < 10)
        {
            Timer += Time.deltaTime;
        }
    }
}
