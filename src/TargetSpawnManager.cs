/*
 * At scene start, places one target per zone at a random point inside its rectangle and gives that
 * target the zone's score.
 */
using UnityEngine;

public class TargetSpawnManager : MonoBehaviour
{
    public GameObject targetPrefab;
    public SpawnZone[] zones;

    void Start()
    {
        SpawnTargets();
    }

    void SpawnTargets()
    {
        foreach (var zone in zones)
        {
            Vector3 randomPos = GetRandomPointInZone(zone);
            GameObject target = Instantiate(targetPrefab, randomPos, zone.transform.rotation);

            target.GetComponent<Target>().scoreValue = zone.scoreValue;
        }
    }

    Vector3 GetRandomPointInZone(SpawnZone zone)
    {
        float x = zone.size.x * 0.5f;
        float z = zone.size.y * 0.5f;

        float randX = Random.Range(-x, x);
        float randZ = Random.Range(-z, z);

        // Each offset falls within half the zone size on either side and is lifted 2 units. The
        // offset uses world axes and does not turn with the zone.
        return zone.transform.position + new Vector3(randX, 2f, randZ);
    }
}
