/*
 * Tracks the player entering and leaving one end of the stone path, whose StonePath manager is
 * found on a parent. On entry, or on the first stay frame while its flag is false, it enables that
 * manager and the player's ArmSwingDetector. On exit it clears the flag, resets and disables the
 * manager, and switches arm-swing detection off only when the recorded stone index is an end.
 */
using UnityEngine;

public class StonePathStart : MonoBehaviour
{
    private StonePath stonePathManager;
    bool playerAtStartPoint;

    public bool IsPlayerAtStartPoint()
    {
        return playerAtStartPoint;
    }
    public void SetPlayerAtStartPoint(bool b)
    {
        playerAtStartPoint = b;
    }

    private void Awake()
    {
        stonePathManager = GetComponentInParent<StonePath>();
    }

    void OnTriggerEnter(Collider other)
    {

        if (other.gameObject.CompareTag("Player") && !playerAtStartPoint)
        {
            stonePathManager.enabled = true;
            print("player entered start zone");
            playerAtStartPoint = true;
            var swingDetector = other.GetComponent<ArmSwingDetector>();
            swingDetector.enabled = true;
            swingDetector.EnableArmSwingDetection();
        }
    }

    /// <summary>
    /// Covers a player who is already inside when the flag gets cleared, since no new enter event
    /// fires in that case.
    /// </summary>
    void OnTriggerStay(Collider other)
    {

        if (other.gameObject.CompareTag("Player") && !playerAtStartPoint)
        {
            stonePathManager.enabled = true;
            playerAtStartPoint = true;
            var swingDetector = other.GetComponent<ArmSwingDetector>();
            swingDetector.enabled = true;
            swingDetector.EnableArmSwingDetection();
        }
    }
    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {

            print("player exit start zone");
            playerAtStartPoint = false;
            print("player position : " + stonePathManager.GetPositionPlayer());
            if (stonePathManager != null)
            {
                // StonePath records the destination before its fade moves the player. Hopping out
                // to a stone therefore leaves an interior index here and detection stays on, while
                // walking out keeps 0 or the last index and switches it off.
                if (stonePathManager.GetPositionPlayer() == 0 || stonePathManager.GetPositionPlayer() == stonePathManager.stonePath.Length - 1)
                {
                    var swingDetector = other.GetComponent<ArmSwingDetector>();
                    swingDetector.DisableArmSwingDetection();
                    swingDetector.enabled = false;
                }
            }

            stonePathManager.Reinitialize();
            stonePathManager.enabled = false;
        }


    }
}
