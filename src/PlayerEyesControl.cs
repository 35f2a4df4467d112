/*
 * While Space is held, closes the player's eyes by scaling two eyelid objects and darkening a
 * full-screen black image, then swaps the main camera's culling mask between two layer sets. Each
 * press or release stops any running eyelid coroutine and starts a new one. When the lids arrive,
 * SwitchCameras changes the mask, sets eyesFullyClosed and asks PlayerInteraction to pick up
 * anything that can now be seen. Die blocks further input and fades the screen to black.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerEyesControl : MonoBehaviour
{
    [SerializeField] float eyeCloseSpeed = 1;
    [SerializeField] float eyesClosedAlpha = .5f;
    [SerializeField] float eyesClosedFadeSpeed = 1;

    public static PlayerEyesControl playerEyesInstance;

    [SerializeField] LayerMask EyesOpenLayers;
    [SerializeField] LayerMask EyesClosedLayers;

    [SerializeField] GameObject TopEyelid;
    [SerializeField] GameObject BottomEyelid;

    [SerializeField] Image fade;

    /// <summary>
    /// eyesClosed follows the key at once, while eyesFullyClosed changes only when an eyelid
    /// animation finishes.
    /// </summary>
    bool eyesClosed = false;
    [HideInInspector] public bool eyesFullyClosed = false;

    Coroutine eyelidRoutine;

    [HideInInspector] public bool isDead = false;

    private void Awake()
    {
        playerEyesInstance = this;
    }

    void Start()
    {
        Camera.main.cullingMask = EyesOpenLayers;
    }
    
    void Update()
    {
        if (isDead)
        {
            return;
        }

        if (Input.GetKey(KeyCode.Space))
        {
            if (!eyesClosed) 
            {  
                ControlEyes(true);

            }
            

        }
        else 
        {
            if (eyesClosed)
            {              
                ControlEyes(false);
           }
        }

    }

    void SwitchCameras()
    {
        if (eyesClosed)
        {
            // While the eyes are shut the eyelids are hidden, so the closed-eye layers are seen
            // through the dimmed overlay.
            Camera.main.cullingMask = EyesClosedLayers;
            TopEyelid.SetActive(false);
            BottomEyelid.SetActive(false);
            eyesFullyClosed = true;
            PlayerInteraction.playerInteractInstance.PickupNowSeenItem();
            
        }
        else
        {
            Camera.main.cullingMask = EyesOpenLayers;
            TopEyelid.SetActive(true);
            BottomEyelid.SetActive(true);
            eyesFullyClosed = false;
            PlayerInteraction.playerInteractInstance.PickupNowSeenItem();


        }
    }

    void ControlEyes(bool eyeButtonHeld) 
    {
        eyesClosed = eyeButtonHeld;

        if (eyelidRoutine != null)
        {
            StopCoroutine(eyelidRoutine);
        }
        eyelidRoutine = StartCoroutine(MoveEyes(eyesClosed));
    }

    IEnumerator MoveEyes(bool closeEyes)
    {
        // Opening from fully closed first fades to black, then resets the overlay and swaps back
        // to the open-eye mask before the lids rise, so the change happens behind a black screen.
        if (!closeEyes && eyesFullyClosed)
        {
            float fadeTransition = fade.color.a;

            while (fadeTransition < 1)
            {
                fadeTransition += eyesClosedFadeSpeed * Time.deltaTime;
                fade.color = new Color(0, 0, 0, fadeTransition);

                yield return null;
            }

            fade.color = new Color(0, 0, 0, eyesClosedAlpha);
            SwitchCameras();
           
        }

        float goal;

        if (closeEyes)
        {
            goal = 1;
        }
        else
        {
            goal = Mathf.Epsilon;
        }

        float currentClose = TopEyelid.transform.localScale.y;

        // Example: with the lids at 1 and the goal at epsilon, blink is about 1, so the shrinking
        // branch runs. Each frame it lowers both the scale and the overlay alpha by eyeCloseSpeed
        // * deltaTime until they are within epsilon of the goal.
        float blink = currentClose - goal;

        if (blink != 0)
        {      
            if (blink > Mathf.Epsilon)
            {
                while (currentClose - goal > Mathf.Epsilon)
                {
                    currentClose -= eyeCloseSpeed * Time.deltaTime;
                    TopEyelid.transform.localScale = new Vector3(1, currentClose, 1);
                    BottomEyelid.transform.localScale = new Vector3(1, currentClose, 1);
                    // Overlay alpha tracks the lid scale, so the screen darkens as the lids close
                    // and clears as they open.
                    fade.color = new Color(0, 0, 0, currentClose);

                    yield return null;
                }

            }
            else if (blink < Mathf.Epsilon)
            {
                while (currentClose - goal < Mathf.Epsilon)
                {
                    currentClose += eyeCloseSpeed * Time.deltaTime;
                    TopEyelid.transform.localScale = new Vector3(1, currentClose, 1);
                    BottomEyelid.transform.localScale = new Vector3(1, currentClose, 1);
                    fade.color = new Color(0, 0, 0, currentClose);

                    yield return null;
                }
            }
            TopEyelid.transform.localScale = new Vector3(1, goal, 1);
            BottomEyelid.transform.localScale = new Vector3(1, goal, 1);

            // Reached only when the lids actually had to move, so starting at the goal scale
            // neither swaps the mask nor changes eyesFullyClosed.
            SwitchCameras();
        }

        // After closing, the overlay lightens from its current alpha down to eyesClosedAlpha so
        // the closed-eye view stays dimmed.
        if (closeEyes)
        {
            float fadeTransition = fade.color.a;
            while (fadeTransition > eyesClosedAlpha)
            {
                fadeTransition -= eyesClosedFadeSpeed * Time.deltaTime;
                fade.color = new Color(0, 0, 0, fadeTransition);

                yield return null;
            }

            fade.color = new Color(0, 0, 0, eyesClosedAlpha);
        }


    }

    public void Die()
    {
        // Setting isDead stops Update from reading Space and makes PlayerMovement zero its
        // movement.
        isDead = true;
        StartCoroutine(DeathFadeOut());
    }

    IEnumerator DeathFadeOut()
    {
        float fadeTransition = fade.color.a;

        while (fadeTransition < 1)
        {
            fadeTransition += eyesClosedFadeSpeed * Time.deltaTime;
            fade.color = new Color(0, 0, 0, fadeTransition);

            yield return null;
        }

        fade.color = new Color(0, 0, 0, 1);
    }
}
