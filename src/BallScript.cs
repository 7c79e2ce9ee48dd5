/*
 * Moves a ball toward the wheel each frame, gives it a random color, and on touching the wheel
 * adds to the MiniGame3 score when its color matches that half. Start must find objects named
 * "Wheel" and "MINIGAME3".
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BallScript : MonoBehaviour
{
    public Transform Wheel;
    public int randomColor;
    string ballColor;
    public MiniGame3 mainScript;
    void Start()
    {
        Wheel = GameObject.Find("Wheel").transform;
        mainScript = GameObject.Find("MINIGAME3").GetComponent<MiniGame3>();

        int[] myColorArray = {0,1};
        var arrayLength = myColorArray.Length;
        // The int overload of Random.Range excludes its upper bound, so with length 2 the result
        // is 0 or 1.
        randomColor = Random.Range(0, arrayLength);

        // 0 gives a red ball with the string "Red"; 1 gives a green ball with "Brown", the string
        // matched against cTop or cBot.
        if(randomColor == 0){
            gameObject.GetComponent<Renderer>().material.color = Color.red;
            ballColor = "Red";
        }else{
            gameObject.GetComponent<Renderer>().material.color = Color.green;
            ballColor = "Brown";
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Wheel != null){

            // Runs every frame, so the tween is reissued each time toward the wheel's current y
            // over two seconds.
            iTween.MoveTo(gameObject, iTween.Hash(
			"y", Wheel.position.y,
			"time", 2f,
			"easetype", iTween.EaseType.linear
			));
        }else{
            Destroy(gameObject);
        }
        
    }

    private void OnTriggerEnter2D(Collider2D coll) {

        if(coll.gameObject.name ==  "Wheel"){
            
            
            // Destroy takes effect at frame end, so the checks below still run.
            Destroy(gameObject);

            // The ball's side of y 0 picks cTop or cBot; at exactly 0 neither branch runs.
            if(gameObject.transform.position.y > 0f){
                if(mainScript.cTop.Equals(ballColor)){
                    mainScript.scoreCount++;
                    mainScript.countText.text =  "" + mainScript.scoreCount;
                    Destroy(gameObject);

                    PlayerScript.instance.PlaySound(SoundList.instance.correct);
                }
                else {

                     PlayerScript.instance.PlaySound(SoundList.instance.wrong);
                }
           
               
            }else if(gameObject.transform.position.y < 0f){
                if(mainScript.cBot.Equals(ballColor)){
                    mainScript.scoreCount++;
                    mainScript.countText.text =  "" + mainScript.scoreCount;
                    Destroy(gameObject);

                    PlayerScript.instance.PlaySound(SoundList.instance.correct);
                }
                else{
                     PlayerScript.instance.PlaySound(SoundList.instance.wrong);
                }

                
            }
            
            
        }
    }



}
