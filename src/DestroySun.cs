using UnityEngine;

public class DestroySun : MonoBehaviour
{
    public float waitTIme;
    // Start is called before the first frame update
    void Start()
    {
        // waitTIme is in seconds. DestroySelf can remove the object before that delay ends.
        Destroy(gameObject, waitTIme);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void DestroySelf()
    {
        Destroy(gameObject);
    }
}
