/*
 * While tapIsOpen is set, each frame adds elapsed time and spawns a waterPrefab at spawnPoint once
 * the total reaches spawnTimeInterval. Each spawn is counted in waterCreated. A looping sound
 * plays while the tap is open and stops once it is closed. Other code toggles the tap through
 * SetWaterGeneration and reads or resets the count.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class WaterTap : MonoBehaviour
{
    public bool tapIsOpen = true;
    public float spawnTimeInterval = 0.1f;
    public Transform spawnPoint;
    public GameObject waterPrefab;
    public float timeSinceLastSpawn = 0.0f;

    AudioSource audioSource;

    public int waterCreated = 0;

    public void SetWaterGeneration(bool b)
    {
        tapIsOpen = b;
    }

    // Start is called before the first frame update
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        if (tapIsOpen)
        {
            // The spawning frame adds no time, and the reset throws away any surplus. So a spawn
            // takes the frames needed to reach the interval plus one more, which is seven or more
            // frames at 60 fps with 0.1 s.
            if (timeSinceLastSpawn >= spawnTimeInterval)
            {
                Instantiate(waterPrefab, spawnPoint.position, spawnPoint.rotation);
                
                timeSinceLastSpawn = 0.0f;
                waterCreated += 1;
            }
            else
            {
                timeSinceLastSpawn += Time.deltaTime;
            }

            if (!audioSource.isPlaying)
            {
                audioSource.loop = true;
                audioSource.Play();
            }
        }

        else
        {
            audioSource.loop = false;
            audioSource.Stop();
        }
    }

    public void restartCounter()
    {
        waterCreated = 0;
    }
    public int GetWaterCreated()
    {
        return waterCreated;
    }
}
