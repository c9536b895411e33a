// Stand-in for the Outline asset package: its enabled flag is the highlight, nothing is drawn.
using UnityEngine;

public class Outline : MonoBehaviour
{
}
