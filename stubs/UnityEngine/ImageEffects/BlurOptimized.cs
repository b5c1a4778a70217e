// Stand-in for the Standard Assets image effect BlurOptimized: the camera component's settings only; nothing is blurred, `screen` tells the camera's view is.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
        public float blurSize = 3.0f;

        internal override string Describe()
        {
            return enabled ? "blurred" : null;
        }
    }
}
