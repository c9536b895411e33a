using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Ice block that melts when touched by a lit torch. The melted counters are static: they are
/// shared by every block, and each block's Start sets them back, as statics outlive a scene load.
/// </summary>
public class MeltingIce : MonoBehaviour
{
    private bool isMelting = false;
    public IceType icetype;
    static int golemIceMelted = 0;
    static int gemIceMelted = 0; 
    Renderer renderer;
    // Start is called before the first frame update
    void Start()
    {

        renderer = GetComponent<Renderer>(); 
        golemIceMelted = 0;
        gemIceMelted = 0;
        

    }
    private void OnCollisionEnter(Collision collision)
    {
        // Needs a "Torch"-tagged collider whose child Light is enabled. isMelting makes each block
        // count and fade only once.
        if (collision.collider.tag == "Torch" && collision.gameObject.GetComponentInChildren<Light>().enabled && !isMelting)
        {
            StartCoroutine(Fade());
            GetComponent<AudioSource>().Play();
            isMelting = true;
            if(icetype == IceType.golemIce)
            {
                golemIceMelted += 1; 
            }
            else if (icetype == IceType.gemIce)
            {
                gemIceMelted += 1; 
            }
        }
    }

    public static int GetMeltedGolemIce()
    {
        return golemIceMelted;
    }
    public static int GetMeltedGemIce()
    {
        return gemIceMelted;
    }

    IEnumerator Fade()
    {
        Color c = renderer.material.color;
        // Alpha drops by 0.01 per frame; from an alpha of 1 that is about 100 frames before the
        // block is deactivated.
        for (float alpha = c.a; alpha >= 0; alpha -= 0.01f)
        {
            c.a = alpha;
            renderer.material.color = c;
            yield return new WaitForEndOfFrame();
        }
        gameObject.SetActive(false);
    }

    public enum IceType
    {
        golemIce,
        gemIce 
    }

    
}
