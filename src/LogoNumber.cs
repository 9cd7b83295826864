/*
 * Chooses this object's logo sprite on Awake from the global game identifier. GAME_1 clears the
 * sprite, GAME_2 uses num2, GAME_3 uses num3, and any other value logs an error and leaves the
 * sprite as it was. The same sprite goes to both a UI Image and a SpriteRenderer when either is
 * present.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogoNumber : MonoBehaviour
{
    public Sprite num2;
    public Sprite num3;

    Image img;
    SpriteRenderer sr;

    void Awake()
    {
        // Check for Image or SR
        if ( this.GetComponent<Image>() != null )
        {
            img = this.GetComponent<Image>();
        }
        if ( this.GetComponent<SpriteRenderer>() != null )
        {
            sr = this.GetComponent<SpriteRenderer>();
        }


        // Return Number With Sprite if Applicable
        if ( QnGlobals.gameNum == "GAME_1" )
        {
            // Either component may be missing, so each is null-checked separately, and an object
            // carrying both gets the same sprite on each.
            if ( img != null )
            {
                img.sprite = null;
            }

            if ( sr != null )
            {
                sr.sprite = null;
            }
        }
        else if ( QnGlobals.gameNum == "GAME_2" )
        {
            if ( img != null )
            {
                img.sprite = num2;
            }

            if ( sr != null )
            {
                sr.sprite = num2;
            }
        }
        else if ( QnGlobals.gameNum == "GAME_3" )
        {
            if ( img != null )
            {
                img.sprite = num3;
            }

            if ( sr != null )
            {
                sr.sprite = num3;
            }
        }
        else
        {
            Debug.LogError( "gameNum not in correct format!" );
        }
    }

}
