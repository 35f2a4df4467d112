/*
 * Animates an enemy by showing a random sprite every 0.1 to 0.25 seconds and fading the sprite's
 * alpha in or out on request. A new fade request stops the running one, so only one fade runs at a
 * time. A completed fade-out reports to the scene's EnemyManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EyeEnemyAnimation : MonoBehaviour
{
    [SerializeField] List<Sprite> sprites = new List<Sprite>();
    [SerializeField] float fadeSpeed = 1;
    [SerializeField] SpriteRenderer enemySprite;
    [SerializeField] GameObject enemyObject;

    Coroutine spriteRoutine;
    Coroutine fadeRoutine;

    void Start()
    {
        spriteRoutine = StartCoroutine(RandomizeSprite());
    }

    public void EndSpriteRoutine()
    {
        StopCoroutine(spriteRoutine);
    }

    IEnumerator RandomizeSprite()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(.1f, .25f));

            int spriteIndex = Random.Range(0, sprites.Count);

            enemySprite.sprite = sprites[spriteIndex];

            yield return null;
        }
    }

    public void ControlFade(bool fadeOut)
    {
        // Stopping the current fade first means a reversal starts from whatever alpha it had
        // reached, because Fade reads the sprite's current alpha.
        if (fadeRoutine != null)
        {
            StopCoroutine(fadeRoutine);
        }

        if (fadeOut)
        {
            fadeRoutine = StartCoroutine(Fade(true));
        }
        else if (!fadeOut)
        {
            fadeRoutine = StartCoroutine(Fade(false));
        }
    }

    IEnumerator Fade(bool fadeOut)
    {
        float currentAlpha = enemySprite.color.a;

        if (fadeOut)
        {
            while (currentAlpha > .01f)
            {
                currentAlpha -= fadeSpeed * Time.deltaTime;
                // Rebuilding the colour as white with the new alpha replaces any tint set on the
                // sprite.
                enemySprite.color = new Color(1, 1, 1, currentAlpha);

                yield return null;
            }
            // Snaps to exactly zero because the loop can stop anywhere below 0.01.
            enemySprite.color = new Color(1, 1, 1, 0);
            EnemyManager.enemyManInstance.reportEyesDisabled();

            yield break;
        }
        else 
        {
            while(currentAlpha < 1)
            {
                currentAlpha += fadeSpeed * Time.deltaTime;
                enemySprite.color = new Color(1, 1, 1, currentAlpha);

                yield return null;
            }

            enemySprite.color = new Color(1, 1, 1, 1);
        }

    }


}
