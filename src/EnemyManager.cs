using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns eyeAmount eye enemies at distinct spawn points and fades them in or out as the player
/// leaves or enters safe areas.
/// </summary>
public class EnemyManager : MonoBehaviour
{
    [SerializeField] List<Transform> eyeSpawnPoints = new List<Transform>();
    [SerializeField] int eyeAmount = 2;

    List<EyeEnemyAnimation> eyeEnemies = new List<EyeEnemyAnimation>();

    [SerializeField] Transform playerTransform;

    bool eyesDisabled = true;
    public static EnemyManager enemyManInstance;
    [SerializeField] GameObject eyeEnemyPrefab;

    private void Awake()
    {
        // Other scripts reach the manager through this static field, so only one EnemyManager
        // should exist in a scene.
        enemyManInstance = this;
    }

    private void Start()
    {
        // RandomSpawnPoints needs at least eyeAmount points that are set to pick distinct ones; with
        // fewer, no enemies are spawned at all.
        if (eyeSpawnPoints.FindAll(point => point != null).Count < eyeAmount)
        {
            Debug.Log("Not enough eye spawn locations.");
            return;
        }

        spawnEnemies();
    }

    void spawnEnemies()
    {
        List<Transform> spawns = RandomSpawnPoints();

        

        for (int i = 0; i < eyeAmount; i++)
        {
            // EyeEnemyAnimation sits on a child of the prefab root, so the root is reached through
            // transform.parent for position and pathfinding.
            eyeEnemies.Add(Instantiate(eyeEnemyPrefab).GetComponentInChildren<EyeEnemyAnimation>());
            eyeEnemies[i].transform.parent.position = spawns[i].transform.position;

            Pathfinding.AIDestinationSetter destinationSetter = eyeEnemies[i].transform.parent.GetComponent<Pathfinding.AIDestinationSetter>();
            if (destinationSetter != null)
            {
                if (playerTransform == null)
                {
                    Debug.Log("Player transform not assigned");
                }

                // A null playerTransform is still assigned here after logging, leaving the enemy
                // without a target.
                destinationSetter.target = playerTransform;
                Debug.Log("set target");
            }
            else
            {
                Debug.Log("Couldn't find destination setter on enemy");
            }

        }

    }

    List<Transform> RandomSpawnPoints()
    {
        // With exactly as many points as enemies, every point is used, so the serialized list
        // itself is returned rather than a copy.
        if (eyeSpawnPoints.Count == eyeAmount)
        {
            return eyeSpawnPoints;
        }

        List<Transform> spawns = new List<Transform>();

        for (int i = 0; i < eyeAmount; i++)
        {
            int r = Random.Range(0, eyeSpawnPoints.Count);

            // Redraws until an unused point is found; a null entry is never added, so a null point
            // is drawn again too.
            do
            {
                if (!spawns.Contains(eyeSpawnPoints[r])) 
                {
                    if (eyeSpawnPoints[r] != null)
                    {
                        spawns.Add(eyeSpawnPoints[r]);
                    }
                    else
                    {
                        Debug.Log("eyeSpawnPoints somehow empty");
                        r = Random.Range(0, eyeSpawnPoints.Count);
                    }
                }
                else
                {
                    r = Random.Range(0, eyeSpawnPoints.Count);
                }

            } while (spawns.Count < i + 1);

        }

        return spawns;

    }
    public void disableEyeEnemies() 
    {
        foreach (EyeEnemyAnimation eye in eyeEnemies)
        {
            eye.ControlFade(true);
        }
    }

    public void reportEyesDisabled()
    {
        if (!eyesDisabled)
        {
            eyesDisabled = true;
        }
    }

    public void enableEyeEnemies()
    {
        // Enemies are only moved to new spawn points after a fade-out has finished; if the player
        // leaves mid-fade they fade back in where they are. With no enemies spawned there is
        // nothing to move.
        if (eyesDisabled && eyeEnemies.Count > 0)
        {
            List<Transform> spawns = RandomSpawnPoints();
            int i = 0;

            foreach (EyeEnemyAnimation eye in eyeEnemies)
            {
                eye.ControlFade(false);
                // Enemies exist only when Start found enough points, so spawns holds one for each.
                eye.transform.parent.position = spawns[i].transform.position;
                i++;
            }

            eyesDisabled = false;
        }
        else
        {
            foreach (EyeEnemyAnimation eye in eyeEnemies)
            {
                eye.ControlFade(false);
            }
        }
    }
}
