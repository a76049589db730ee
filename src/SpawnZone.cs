/*
 * Defines a target spawn rectangle and its score, drawn as a green outline in the editor.
 */
using UnityEngine;

public class SpawnZone : MonoBehaviour
{
    public Vector2 size = new Vector2(5f, 5f);
    public int scoreValue = 10;

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(transform.position, new Vector3(size.x, 0.1f, size.y));
    }
}
