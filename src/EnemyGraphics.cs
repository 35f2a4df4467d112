/*
 * Each frame, turns the enemy sprite to match the horizontal direction of the pathfinder's desired
 * velocity, keeping its facing within ±0.01.
 */
using UnityEngine;

public class EnemyGraphics : MonoBehaviour
{
    public Pathfinding.AIPath aiPath;

    [SerializeField] private SpriteRenderer enemySprite;

    // Update is called once per frame
    void Update()
    {
        if (aiPath.desiredVelocity.x >= 0.01f) 
        {
            enemySprite.flipX = false;
        }
        else if (aiPath.desiredVelocity.x <= -0.01f) 
        {
            enemySprite.flipX = true;
        }
    }
}
