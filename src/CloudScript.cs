/*
 * Scrolls a cloud sideways, wrapping its local x between minX and maxX so it reappears at the
 * opposite edge.
 */
using UnityEngine;

public class CloudScript : MonoBehaviour
{
    public bool moveRight;

    public float minX, maxX, speed = 1f;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

        // The wrap check runs before this frame's move, so x can pass a bound by one step.
        if (transform.localPosition.x > maxX)
        {
            transform.localPosition = new Vector3(minX, transform.localPosition.y, transform.localPosition.z);
        }

        else if (transform.localPosition.x < minX)
        {
            transform.localPosition = new Vector3(maxX, transform.localPosition.y, transform.localPosition.z);
        }


        if (moveRight)
        {
            // Speed 1 moves 0.2 units per second.
            transform.Translate(Vector3.right / 5 * speed * Time.deltaTime);
        }

        else
        {
            transform.Translate(Vector3.left / 5 * speed * Time.deltaTime);
        }
    }
}
