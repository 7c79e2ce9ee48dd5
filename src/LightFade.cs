/*
 * Drives the sprite's colour every frame by easing it toward a target and choosing the next target
 * once all tracked channels are within threshold. With zero or one entry in colors, the RGB is
 * held at white while alpha swings back and forth between minimum and maximum. With two or more
 * entries, the sprite cycles through the listed colours in order.
 */
using UnityEngine;

public class LightFade : MonoBehaviour
{
    public Color[] colors;
    public float minimum;
    public float maximum = 1.0f;
    public float speed = 5.0f;
    public float threshold = 0.01f;
    public bool faded;
    private int i; 
    private Color nextColor;
    public SpriteRenderer sprite;

    void Start()
    {
        sprite = gameObject.GetComponent<SpriteRenderer>();
        // An empty array leaves nextColor at its default, which is harmless because it is only
        // read when colors holds at least two entries.
        if (colors.Length > 0) nextColor = colors[0];
    }

    // Update is called once per frame
    void Update()
    {
       // Lerp moves this fraction of the remaining gap each frame, so the approach slows near the
       // target; at speed 5 and 60 fps, t is about 0.083. If t reaches 1, Lerp jumps straight to
       // the target.
       float t = speed * Time.deltaTime;
       // A single listed colour is ignored here.
       if (colors.Length <= 1)
       {
            // faded true means alpha is rising toward maximum; reaching either end flips the
            // direction.
            if (faded == true)
            {
                sprite.color = new Color(1f, 1f, 1f, Mathf.Lerp(sprite.color.a, maximum, t));
                if (Mathf.Abs(maximum - sprite.color.a) <= threshold) faded = false;
            }
            else
            {
                sprite.color = new Color(1f, 1f, 1f, Mathf.Lerp(sprite.color.a, minimum, t));
                if (Mathf.Abs(sprite.color.a - minimum) <= threshold) faded = true;
            }
       }
       else
       {
            sprite.color = new Color(Mathf.Lerp(sprite.color.r, nextColor.r, t), Mathf.Lerp(sprite.color.g, nextColor.g, t), Mathf.Lerp(sprite.color.b, nextColor.b, t), Mathf.Lerp(sprite.color.a, nextColor.a, t));
            if (Mathf.Abs(nextColor.r - sprite.color.r) <= threshold) {
                if (Mathf.Abs(nextColor.g - sprite.color.g) <= threshold)
                {
                    if (Mathf.Abs(nextColor.b - sprite.color.b) <= threshold)
                    {
                        if(Mathf.Abs(nextColor.a - sprite.color.a) <= threshold)
                        {
                            // The index wraps to 0 after the last entry.
                            nextColor = colors[i++];
                            if (i >= colors.Length) i = 0;
                        }
                    }
                }
            }
       }
    }
}
