/*
 * Shows a parabolic aiming arc from a hand's reference point and teleports the player to where it
 * lands. Each frame the launch point and velocity are read from referencePoint. While the hand's
 * face button is held and nothing is grabbed, ComputeImpact steps along the arc to place a marker
 * at the first hit, and UpdateTrajectory draws the arc as a chain of line segments up to that
 * marker. A fresh trigger press on a valid landing starts a fade that moves the
 * CharacterController to the marker; further teleports wait until that coroutine has run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[RequireComponent(typeof(AudioSource))]
public class TeleportationCustom : MonoBehaviour {

	public CharacterController character_controller;
	
	[Tooltip("Duration of the fade effect")]
	public float fadeDuration = 2.0f; 
	[Tooltip("Pause between the fading effects")]
	public float pauseDuration = 0.5f;
	
	private AudioSource audioSource;

	/** Trajectory parameters **/
	[Header("Trajectory parameters")]
	public float parabolSize = 10.0f;
	[Tooltip("Number of segments composing the rendered trajectory")]
	public int renderingPrecision = 60;
	[Tooltip("Width of the rendered trajectory")]
	public float renderingWidth = 0.1f;
	public float lightSaberFactor = 0.95f;
	private float g = 9.807f;

	#region Unity Messages

	[Header("Screen fading parameters")]
	public OVRScreenFade screenFade;
	void Awake() {
		// physics constants are initialized
		gravity = g * Vector3.up;
		
		// line renderers are instantiated & initialized
		lineRenderers = new VolumetricLines.VolumetricLineBehavior[renderingPrecision];
		// One segment object per rendering step, created hidden with the invalid colour;
		// SetTrajectory shows and recolours them, and RemoveTrajectory hides them.
		for (int i = 0; i < lineRenderers.Length; i++){
			GameObject obj = GameObject.Instantiate(lineRenderingType);
			lineRenderers[i] = (VolumetricLines.VolumetricLineBehavior)obj.GetComponent(typeof(VolumetricLines.VolumetricLineBehavior));
			
			lineRenderers[i].LineColor = renderingColorInvalid;
			lineRenderers[i].LineWidth = renderingWidth;
			lineRenderers[i].LightSaberFactor = lightSaberFactor;
			
			lineRenderers[i].GetComponent<MeshRenderer>().enabled = false;			
		}

		screenFade.fadeTime = fadeDuration;
		audioSource = this.GetComponent<AudioSource>();
	}

	[Header("Hand parameters")]
	public HandType handType;
	public HandController handGrabbing;
	/// <summary>
	/// The previous-frame copies are updated only outside debug mode and after handling, so a
	/// trigger press is detected on its first frame only.
	/// </summary>
	private bool is_A_pressed;
	private bool is_A_pressed_previous_frame;
	private bool is_trigger_pressed;
	private bool is_trigger_pressed_previous_frame;
	
	[Header("Origin point")]
	public Transform referencePoint;
	private Vector3 startPoint;
	private Vector3 initialSpeed;
	private Vector3 gravity;
	private float alpha;

	[Header("Landing point")]
	[Tooltip("Marker when the teleportation is possible at the aimed position")]
	public GameObject markerValid;
	[Tooltip("Marker when the teleportation is not possible at the aimed position")]
	public GameObject markerInvalid;
	[Tooltip("Line type for rendering the trajectory")]
	public GameObject lineRenderingType;
	[Tooltip("Color rendering of the trajectory when the teleportation is possible at the aimed position")]
	public Color renderingColorValid;
	[Tooltip("Color rendering of the trajectory when the teleportation is not possible at the aimed position")]
	public Color renderingColorInvalid;
	private GameObject targetMarker;
	private bool markerType = true;
	private bool impactValid = true;
	private VolumetricLines.VolumetricLineBehavior[] lineRenderers;
	private bool rayType = true;
	private bool rayActive = false;

	private bool teleportationAvailable = true;

	[Header("Debug")]
	public bool debugMode;
	public bool teleport;

	void Update () {
		
		// data initialization
		InitializeData();
		
		// debug mode
		if(debugMode){
			UpdateMarker();
			UpdateTrajectory();
			if (teleport == true)
			{
				// Debug mode bypasses the button, the validity check and teleportationAvailable;
				// the teleport field fires once and is then cleared.
				StartCoroutine(ScreenFadeAndTeleport(targetMarker.transform.position));
				teleport = false; // on tp une fois
			}
		}
		// real behavior
		else{
			
			handle_controller_behavior();

			is_A_pressed_previous_frame = is_A_pressed;
			is_trigger_pressed_previous_frame = is_trigger_pressed;

		}
	}
	#endregion
	#region teleportation process
	
	private void handle_controller_behavior()
	{
		// determine if the expected hand is doing the expected pose
		DetermineHandPose();

		// teleportation mode activated
		if (is_A_pressed && !handGrabbing.IsGrabbing())
		{ 
			UpdateMarker();
			UpdateTrajectory();
		}
		// teleportation mode deactivated
		else
		{ 
			DestroyMarker();
			RemoveTrajectory();
		}
		

		// rayActive is true only when the last SetTrajectory saw a valid impact, so aiming at
		// steep ground, a non-Terrain object or nothing ignores the trigger.
		if (IsTeleportationTriggered() && teleportationAvailable == true && is_trigger_pressed == true && is_trigger_pressed_previous_frame == false)
		{ 
			teleportationAvailable = false; // une tp à la fois : écran noire
			StartCoroutine(ScreenFadeAndTeleport(targetMarker.transform.position));
		}
	}

	private IEnumerator ScreenFadeAndTeleport(Vector3 newPosition)
	{
		StartCoroutine(HapticManager.PlayVibration(handType, 0.25f, 0.6f, 0.6f));

		screenFade.fadeTime = fadeDuration;
		screenFade.FadeOut();
		// The destination was captured as a value when the coroutine started, so moving the marker
		// during the fade does not change it.
		yield return new WaitForSeconds(fadeDuration);
		audioSource.Play();

		character_controller.enabled = false;
		character_controller.transform.position = newPosition;
		character_controller.enabled = true;

		yield return new WaitForSeconds(pauseDuration);

		screenFade.FadeIn();
		// The marker and arc are cleared here; if the button is still held, they are rebuilt next
		// frame from the new position.
		DestroyMarker();
		RemoveTrajectory();

		teleportationAvailable = true; // afficher la trajectoire et autoriser la tp
		yield return null;
	}

	private void DetermineHandPose() {

		if (handType == HandType.LeftHand)
		{
			is_A_pressed = OVRInput.Get(OVRInput.Button.Three);
			is_trigger_pressed = OVRInput.Get(OVRInput.Axis1D.PrimaryIndexTrigger) > 0.5f;
		}
		else
		{
			is_A_pressed = OVRInput.Get(OVRInput.Button.One);
			is_trigger_pressed = OVRInput.Get(OVRInput.Axis1D.SecondaryIndexTrigger) > 0.5f;
		}
	}

	public bool IsTeleportationTriggered() {
		return this.rayActive;
	}
	
	#endregion
	#region Arc creation & destruction
	
	private void InitializeData(){
		this.startPoint = referencePoint.position;
		this.initialSpeed = referencePoint.up * parabolSize;
		// In degrees, turned into radians for Mathf.Sin: the dot product moves it at most one
		// degree off 90, so the launch speed stays within 0.02% of parabolSize whatever the aim.
		// Both the arc drawing and the hit test use it the same way, so they stay in agreement.
		this.alpha = (90.0f - Vector3.Dot(referencePoint.up, Vector3.up)) * Mathf.Deg2Rad; //Angle between Controller and Axe Z	
	}

	private void UpdateTrajectory()
	{
		
		// The segments are recoloured only when validity changes or while rayActive is false,
		// which after an invalid hit holds every frame until a valid one.
		if(this.rayType != this.impactValid || this.rayActive == false){
			Color col;
			if(this.impactValid){
				col = renderingColorValid;
			}else{
				col = renderingColorInvalid;
			}
			this.SetTrajectory(this.impactValid, col);
			
		}
		
		// Gives the per-segment duration: the total flight time to the marker split into
		// renderingPrecision steps. For example, a 1.2 s flight with 60 segments gives 0.02 s, so
		// segment 0 spans 0 to 0.02 s. It reads targetMarker, so UpdateMarker must have run first
		// this frame.
		float impactTime = this.ComputeImpactTime(targetMarker.transform.position) / renderingPrecision;

		//Calculate each line start and each line end.
		float currentTime = 0.0f; 
		for (int i = 0; i < lineRenderers.Length; i++){
			currentTime = i * impactTime;
			// Subtracting half of gravity times t squared pulls the point downward, since gravity
			// was stored pointing up.
			lineRenderers[i].StartPos = (startPoint + (initialSpeed * currentTime * Mathf.Sin(alpha))) - (0.5f * currentTime * currentTime * gravity);
			
			currentTime = (i + 1) * impactTime;
			lineRenderers[i].EndPos = (startPoint + (initialSpeed * currentTime * Mathf.Sin(alpha))) - (0.5f * currentTime * currentTime * gravity);

		}
	}

	private void SetTrajectory(bool valid, Color col)
	{
		
        for (int i = 0; i < lineRenderers.Length; i++){
			lineRenderers[i].GetComponent<MeshRenderer>().enabled = true;
			
			lineRenderers[i].LineColor = col;
		}
		rayActive = valid;
		rayType = lineRenderers[0].LineColor == renderingColorValid;
	}

	private void RemoveTrajectory(){

		for (int i = 0; i < lineRenderers.Length; i++){
				lineRenderers[i].GetComponent<MeshRenderer>().enabled = false;			
		}
		rayActive = false;
	}

	private GameObject CreateMarker(bool valid)
    {
		GameObject mark;
		if(valid){
			mark = GameObject.Instantiate(markerValid, -Vector3.up, Quaternion.identity);
		}
		else{
			mark = GameObject.Instantiate(markerInvalid, -Vector3.up, Quaternion.identity);
		}
		mark.transform.parent = null;
		markerType = valid;
		return mark;
    }

	private void UpdateMarker()
	{
		Vector3 impact = ComputeImpact();

		// A marker removed by DestroyMarker compares equal to null under Unity's object equality,
		// so the next aim creates a new one; a change in validity swaps the prefab.
		if (targetMarker != null)
		{
			if(impactValid != markerType)
            {
				DestroyMarker();
				targetMarker = CreateMarker(impactValid);
			}
			
		} else
        {
			targetMarker = CreateMarker(impactValid);
		}
		
		
		targetMarker.transform.position = impact;
	}

	private void DestroyMarker()
	{
		Destroy(targetMarker);
		markerType = false;
	}

	#endregion
	#region Physics computation

	private float ComputeImpactTime(Vector3 impact)
	{

		// Solves startPoint.y + b t - 0.5 g t squared = impact.y for t. With a negative, (-b -
		// sqrt(delta)) / (2a) is the larger root, the crossing on the way down. For example, b = 5
		// at equal heights gives delta = 25 and t = 10 / 9.807, about 1.02 s.
		float a = -0.5f * g;
		float b = initialSpeed.y * Mathf.Sin(alpha);
		float c = startPoint.y - impact.y;//translation des points d'impacts et de départ.

		float delta = b * b - 4 * a * c;

		return (-b - Mathf.Sqrt(delta)) / (2 * a);

	}	

	private Vector3 ComputeImpact()
	{

		float currentTime = 0.0f;
		float step = 0.1f;
		Vector3 currentPosition = Vector3.zero;
		Vector3 nextPosition = Vector3.zero;

		// Samples 20 chords of 0.1 s, so the arc is tested over 2 s of flight; the first chord the
		// raycast hits decides the landing.
		for(int i = 0; i < 20; i++){

			currentPosition = startPoint + (initialSpeed * currentTime * Mathf.Sin(alpha)) - 0.5f * currentTime * currentTime * gravity;
			nextPosition = startPoint + (initialSpeed * (currentTime+step) * Mathf.Sin(alpha)) - 0.5f * (currentTime+step) * (currentTime+step) * gravity;
			
			RaycastHit hit;

			if(
				Physics.Raycast(
				currentPosition,
				nextPosition - currentPosition,
				out hit,
				Vector3.Distance(currentPosition, nextPosition)
			))
			{
				
				if(hit.collider.gameObject.CompareTag("Terrain"))
                {
					// Terrain counts as a valid landing only when its surface normal is within 45
					// degrees of straight up; any other hit still places the marker but marks it
					// invalid.
					if(Vector3.Angle(hit.normal,Vector3.up) < 45)
                    {
						impactValid = true;
						return hit.point;
					}
					else
                    {
						impactValid = false;
						return hit.point;
					}
				}
				else
				{
					impactValid = false;
					return hit.point;
				}
				

			}

			currentTime += step;
			
		}

		// With no hit, the marker goes to the arc's point at 2 s and the landing is invalid.
		impactValid = false;
		return nextPosition;

	}

#endregion
}
