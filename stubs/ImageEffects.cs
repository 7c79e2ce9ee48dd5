// Stand-in for the standard assets' camera effect: it keeps its settings; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class VignetteAndChromaticAberration : MonoBehaviour
    {
        public float intensity = 0.036f;
        public float blur;
    }
}
