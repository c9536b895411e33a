// Stand-in for TextMesh Pro's UI text: the text is kept for the host to read, nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text;
    }
}
