using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Global holder that keeps one HUD alive across scene loads.
/// </summary>
public class QnHud : TGlobalSingleton<QnHud>
{
    //Pause callculations
    public Dictionary<string,object> _GlobalParameters;

    public bool _HudControler;

    /// <summary>
    /// The hud instance contains all Hud info.
    /// </summary>
    GameObject _hud;
    public GameObject Hud
    {
        get
        {
            return _hud;
        }
    }

    public bool _InventoryHidden = true;
    public int _inventoryAnimState = 1;

    /// <summary>
    /// Initializes the hud singelton.
    /// This instantiates a different hud if a hud is not assigned.
    /// </summary>
    /// <param name="hud">The GameObject of the scene's hud.</param>
    public void Init( GameObject hud )
    {
        // Runs only once: after the first HUD is set, later calls are ignored even when they pass
        // a different hud.
        if ( Hud == null )
        {
            if( hud == null ) //If hud is not set, instansiate it.
            {
                // Falls back to the prefab from Resources when the scene does not provide a HUD; a
                // missing prefab makes the activeSelf check throw.
                _hud = GameObject.Instantiate( Resources.Load( "_interface/hud/_prefabs/hud", typeof( GameObject ) ), Vector3.zero, Quaternion.identity ) as GameObject;

                if ( !_hud.activeSelf ) //Activate the GameObject if neccesary
                {
                    _hud.gameObject.SetActive( true );
                }

                _hud.name = "hud"; //Rename the HUD so Unity is more readable.
            }
            else
            {
                _hud = hud;
            }

            //Set the parent so the Hud is constant over all scenes
            _hud.transform.SetParent( this.gameObject.transform );
        }
    }
}
