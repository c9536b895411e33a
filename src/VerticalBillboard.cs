using UnityEngine;

public class VerticalBillboard : MonoBehaviour
{
    //camera de l'utilisateur, à lier avec les scripts Editor
    [Tooltip("User's camera")]
    public Transform lookAtTarget;


    public Vector3 distanceToObject = Vector3.zero;
    public bool displayNearObject;
    public GameObject objectToFollow;

    //bloc pour le suivi de l'object display

    // Update is called once per frame
    void Update()
    {

        // When the followed object is deactivated, this tip stops its help notes and hides itself.
        // objectToFollow must be set when displayNearObject is true.
        if (displayNearObject && !objectToFollow.active)
        {
            GrabbedHelpNote grabbedHelpNote = this.gameObject.GetComponent<GrabbedHelpNote>();
            if (grabbedHelpNote != null)
            {
                grabbedHelpNote.StopNotes();
            }
            this.gameObject.SetActive(false);
        }

        //on tourne le canva (et donc on met à jour la rotation) en fonction du joueur, Vector3.up contraint l'axe de rotation
        transform.LookAt(lookAtTarget, Vector3.up);


        // Positioned after LookAt, so the rotation is computed from last frame's position.
        if (displayNearObject)
        {
            transform.position = objectToFollow.transform.position + distanceToObject;     
        }


    }


}
