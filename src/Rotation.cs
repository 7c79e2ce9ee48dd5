using UnityEngine;

/// <summary>
/// Faces the target every frame and does nothing while Target is unset.
/// </summary>
public class LookAtBehaviour : MonoBehaviour {

    public Transform Target;

    // Use this for initialization
    void Start()
    {
    
    }

    // Update is called once per frame
    void Update()
    {
        if (Target != null) { 
            transform.LookAt(Target);
        }
    }
}


public class LookAtCameraBehaviour : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Camera.current is null outside rendering, so the main camera is faced.
        if (Camera.main == null) return;
        // Uses own height so it only turns about the vertical axis.
        transform.LookAt(new Vector3 (Camera.main.transform.position.x, transform.position.y, Camera.main.transform.position.z));
    }
}


public class RotateBehaviour : MonoBehaviour
{
    public Vector3 RotationAmount;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Scaled by frame time, so RotationAmount is degrees per second.
        transform.Rotate(RotationAmount * Time.deltaTime);
    }
}


public class ScrollBehaviour : MonoBehaviour
{
    public int materialIndex = 0;
    public Vector2 uvAnimationRate = new Vector2(1.0f, 0.0f);
    public string textureName = "_MainTex";


    /// <summary>
    /// Accumulates unbounded; large offsets over time may lose float precision.
    /// </summary>
    Vector2 uvOffset = Vector2.zero;

    void LateUpdate()
    {
        uvOffset += (uvAnimationRate * Time.deltaTime);
        if (GetComponent<Renderer>().enabled)
        {
            // materials makes per-renderer instance copies on first access.
            GetComponent<Renderer>().materials[materialIndex].SetTextureOffset(textureName, uvOffset);
        }
    }
}
