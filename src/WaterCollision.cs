/*
 * Makes a piece of water fade out and vanish when it hits anything but water or the pitcher, and
 * darkens each soil object it touches, at most once per object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaterCollision : MonoBehaviour
{
    List<GameObject> darkenSoil;

    // Start is called before the first frame update
    void Start()
    {
        darkenSoil = new List<GameObject>();
    }

    private void OnCollisionEnter(Collision collision)
    {
        print(collision.collider.tag);
        if (collision.collider.tag != "water" && collision.collider.tag != "pitcher")
        { //if not on another stream of water
            StartCoroutine(Fade());
        }

        if (collision.collider.tag == "soil" && !darkenSoil.Contains(collision.gameObject))
        {
            // Each darkening copies the current material and moves it 1–10% toward black, so hits
            // from other water pieces add up: at 5%, a channel of 0.6 becomes 0.57.
            collision.collider.GetComponent<Renderer>().material = RandomColorVariation(collision.collider.GetComponent<Renderer>().sharedMaterial);
            darkenSoil.Add(collision.gameObject);
        }
    }

    Material RandomColorVariation(Material mat)
    {
        return new Material(mat) { color = Color.Lerp(mat.color, Color.black, Random.Range(0.01f, 0.1f)) };
    }

    IEnumerator Fade()
    {
        Color colour = GetComponent<Renderer>().material.color;
        // Alpha drops by 0.05 every 0.05 s, so a fully opaque piece fades in about a second before
        // it is deactivated.
        for (float alpha = colour.a; alpha >= 0; alpha -= 0.05f)
        {
            colour.a = alpha;
            GetComponent<Renderer>().material.color = colour;
            yield return new WaitForSeconds(0.05f);
        }

        gameObject.SetActive(false);
    }
}
