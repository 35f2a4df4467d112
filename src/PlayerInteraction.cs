/*
 * Handles the player's trigger contacts. Trash is destroyed only while the eyes are not fully
 * closed, and good souls only while they are. Enemies kill the player, and safe spaces switch the
 * eye enemies off and on. An item touched in the wrong eye state is remembered in unseenTrash or
 * unseenSoul until the player leaves it. PlayerEyesControl calls PickupNowSeenItem after each eye
 * switch, so a remembered item is taken once the eye state allows it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class PlayerInteraction : MonoBehaviour
{
    public static PlayerInteraction playerInteractInstance;
    [HideInInspector] public bool isSafe = true;
    /// <summary>
    /// Only one item of each kind is remembered, so entering a second one overwrites the first.
    /// </summary>
    GameObject unseenTrash;
    GameObject unseenSoul;
    private void Awake()
    {
        playerInteractInstance = this;
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject == unseenTrash)
        {
            unseenTrash = null;
        }

        if (collision.gameObject == unseenSoul)
        {
            unseenSoul = null;
        }

        if (collision.gameObject.tag == "SafeSpace")
        {
            
            MakePlayerSafe(false);
        }

        
    }

    public void PickupNowSeenItem()
    {
        // Called after eyesFullyClosed has changed, so open eyes take remembered trash and closed
        // eyes take a remembered soul.
        if (unseenTrash != null && !PlayerEyesControl.playerEyesInstance.eyesFullyClosed)
        {
            CleanupTrash(unseenTrash);
        }

        if (unseenSoul != null && PlayerEyesControl.playerEyesInstance.eyesFullyClosed)
        {
            CollectSoul(unseenSoul);
        }
    }



    private void OnTriggerEnter2D(Collider2D collision)
    {
        Debug.Log("collision!");

        switch (collision.gameObject.tag)
        {
            case "Trash":

                if (!PlayerEyesControl.playerEyesInstance.eyesFullyClosed)
                {
                    CleanupTrash(collision.gameObject);
                }
                else if (PlayerEyesControl.playerEyesInstance.eyesFullyClosed)
                {
                    unseenTrash = collision.gameObject;
                }

                break;

            case "GoodSoul":

                if (PlayerEyesControl.playerEyesInstance.eyesFullyClosed)
                {
                    CollectSoul(collision.gameObject);
                }
                else if (!PlayerEyesControl.playerEyesInstance.eyesFullyClosed)
                {
                    unseenSoul = collision.gameObject;
                }

                break;

            case "Enemy":

                TouchedByEnemy();
                break;

            case "SafeSpace":

                MakePlayerSafe(true);
                break;

            default: return;
        }

    }

    void CleanupTrash(GameObject trash)
    {
        // Clearing the slot first keeps PickupNowSeenItem from acting on an object that has
        // already been destroyed.
        unseenTrash = null;
        Destroy(trash);
        Debug.Log("Cleaned up trash!");
    }

    void CollectSoul(GameObject soul)
    {
        unseenSoul = null;
        Destroy(soul);
        Debug.Log("Collected soul");
    }

    void TouchedByEnemy() 
    {
        PlayerEyesControl.playerEyesInstance.Die();
        // The surprised sprite stays on screen because PlayerMovement stops updating sprites once
        // isDead is set.
        PlayerMovement.playerMoveInstance.BeSurprised();

        Debug.Log("YOU DIED");
    }

    void MakePlayerSafe(bool inSafeSpace)
    {
        isSafe = inSafeSpace;

        if (!isSafe)
        {
            EnemyManager.enemyManInstance.enableEyeEnemies();
        }
        else 
        {
            EnemyManager.enemyManInstance.disableEyeEnemies();

        }
    }



}
