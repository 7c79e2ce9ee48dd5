using UnityEngine;
using UnityEngine.UI;

public class CoinScript : MonoBehaviour
{
    Text CoinText;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Only objects tagged "Player" collect. Each coin adds exactly 1, then removes itself.
        if(other.gameObject.tag == "Player")
        {
            GameFunction.instance.addCoin(1);
            PlayerScript.instance.PlaySound(SoundList.instance.coin);
            Destroy(gameObject);
        }


    }
}
