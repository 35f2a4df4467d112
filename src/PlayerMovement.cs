/*
 * Moves the player's Rigidbody2D from raw axis input, swaps between idle and moving sprites, and
 * flips the sprite to face the horizontal direction. Update reads input into movement and updates
 * the sprite state, and FixedUpdate applies the stored movement. Once PlayerEyesControl reports
 * death, input is zeroed and sprite updates stop.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    public static PlayerMovement playerMoveInstance;
    [SerializeField] SpriteRenderer playerSprite;
    [SerializeField] Sprite idleSprite;
    [SerializeField] Sprite moveSprite;
    [SerializeField] Sprite surprisedSprite;

    [SerializeField] float moveSpeed = 5;

    Vector2 movement = new Vector2 (0, 0);

    [SerializeField] Rigidbody2D PlayerRB;

    bool faceRight = false;
    bool usingMoveSprite = false;

    bool movingRight
    {
        get { return movement.x > .01f; }
    }

    bool movingLeft 
    { 
        get { return movement.x < -.01f; }
    }

    bool moving 
    {
        // Uses a 0.01 dead zone on each axis. Diagonal input is not normalised, so at moveSpeed 5
        // a diagonal covers about 7.07 units per second.
        get { return (movement.x > .01f || movement.x < -.01f || movement.y > .01f || movement.y < -.01f); }

    }

    private void Awake()
    {
        playerMoveInstance = this;
    }

    private void Start()
    {
        // Applies the starting facing: faceRight begins false, so flipX is cleared.
        FlipSprite(); 
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log("Quitting...");
            // Escape works even after death, because this check comes before the isDead check.
            Application.Quit();
        }

        if (PlayerEyesControl.playerEyesInstance.isDead)
        {
            // Zeroing movement also makes FixedUpdate stop moving the body.
            movement.x = 0;
            movement.y = 0;

            return;
        }
        else 
        {
            movement.x = Input.GetAxisRaw("Horizontal");
            movement.y = Input.GetAxisRaw("Vertical");
        }




        // ChangeSprite toggles, so it is called only when the moving state and the current sprite
        // disagree.
        if (moving && !usingMoveSprite)
        {
            ChangeSprite();
        }
        else if (!moving && usingMoveSprite) 
        {
            ChangeSprite();
        }

        if (movingRight && !faceRight)
        {
            faceRight = true;
            FlipSprite();
        }
        else if (movingLeft && faceRight) 
        {
            faceRight = false;
            FlipSprite();
        }

    }

    private void FixedUpdate()
    {
        PlayerRB.MovePosition(PlayerRB.position + movement * moveSpeed * Time.fixedDeltaTime);
    }

    void FlipSprite()
    {
        if (faceRight)
        {
            playerSprite.flipX = true;
        }
        else 
        {
            playerSprite.flipX = false;
        }
    }

    private void ChangeSprite()
    {
        if (usingMoveSprite)
        {
            playerSprite.sprite = idleSprite;
            usingMoveSprite = false;
        }
        else if (!usingMoveSprite) 
        {
            playerSprite.sprite = moveSprite;
            usingMoveSprite = true;
        }
    }

    public void BeSurprised() 
    {
        playerSprite.sprite = surprisedSprite;
    }
}
