using UnityEngine;

/// <summary>
/// Runs in edit mode too, so the line keeps joining the two transforms while they are moved in the
/// editor.
/// </summary>
[ExecuteInEditMode]
public class TwoPoinsLine : MonoBehaviour
{

    public Transform pointA;
    public Transform pointB;

    private LineRenderer line;

    // Start is called before the first frame update
    void Start()
    {
        line = GetComponent<LineRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        line.positionCount = 2; 
        line.SetPosition(0, pointA.position);
        line.SetPosition(1, pointB.position);
    }
}
