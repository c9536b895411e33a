/*
 * Gives each bucket its own copy of its soil template, parented under this manager with the pieces
 * frozen, and points the bucket's SoilBreakingManager at that copy. This runs for every listed
 * bucket at Start and for each new bucket.
 */
using UnityEngine;

public class SoilManager : MonoBehaviour
{
    public GameObject[] buckets;
    public GameObject bucketPrefab;

    Rigidbody[] soilRigidbodies;

    // Start is called before the first frame update
    void Start()
    {
        foreach (GameObject bucket in buckets)
        {
            RenewSoil(bucket);
        }
    }

    public void CreateNewBucket(Transform transformReference)
    {
        GameObject newBucket = Instantiate(bucketPrefab, transformReference.position, transformReference.rotation);

        RenewSoil(newBucket);

        // Set after RenewSoil, which gives the new bucket a link back to this manager.
        newBucket.GetComponentInChildren<BucketManager>().soilManager = this;
    }

    public void RenewSoil(GameObject bucket)
    {
        GameObject soilPrefab = bucket.GetComponentInChildren<BucketManager>(true).soilParent;
        GameObject newSoil = Instantiate(soilPrefab, soilPrefab.transform.position, soilPrefab.transform.rotation);
        // Set before parenting, so the copy's world scale equals the bucket's.
        newSoil.transform.localScale = bucket.transform.lossyScale;
        newSoil.transform.parent = this.transform;

        bucket.GetComponentInChildren<SoilBreakingManager>().soilParent = newSoil;

        soilRigidbodies = newSoil.GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody r in soilRigidbodies)
        {
            r.isKinematic = true;
        }
        newSoil.gameObject.SetActive(true);
    }
}
