/*
 * Shows each string in storyparts for partDuration seconds, then hides the story screen and shows
 * the black screen. Start shows part 0, and Update advances a shared timer and index.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class StoryTelling : MonoBehaviour
{
    public GameObject storyTellingScreen;
    public TextMeshProUGUI storyTellingTextBox;
    public GameObject blackScreen;
    public string[] storyparts;
    public float partDuration = 5f;
    private float timer;
    private int currentStoryPart;

    void Start()
    {
        blackScreen.SetActive(false);
        storyTellingScreen.SetActive(true);
        // Needs storyparts to hold at least one entry.
        storyTellingTextBox.text = storyparts[0];
    }

    void Update()
    {
        if (timer >= partDuration)
        {
            currentStoryPart++;
            if (currentStoryPart < storyparts.Length)
            {
                storyTellingTextBox.text = storyparts[currentStoryPart];
                // The timer is reset only here, so after the last part it stays above partDuration
                // and the else branch runs again every frame.
                timer = 0f;
            }
            else
            {
                blackScreen.SetActive(true);
                storyTellingScreen.SetActive(false);
            }
        }
        timer += Time.deltaTime;
    }
}
