// Stand-in for the VolumetricLines asset package: the line's ends, colour and width are kept for
// the host to read, nothing is drawn.
using UnityEngine;

namespace VolumetricLines
{
    public class VolumetricLineBehavior : MonoBehaviour
    {
        public Vector3 StartPos { get; set; }
        public Vector3 EndPos { get; set; }
        public Color LineColor { get; set; }
        public float LineWidth { get; set; }
        public float LightSaberFactor { get; set; }
    }
}
