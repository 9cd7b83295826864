/*
 * Sets up a minigame. OnOpen hides the HUD and starts SetupGame, which takes the type number from
 * the pending action's first parameter, waits for the matching asset bundle and instantiates its
 * prefab under the 00_00_mg_pile_search element. Children carrying QnAutoDrag are collected and
 * subscribed to pointer events, and a child carrying QnPileItem is kept as the clue.
 * OnPileItemFound animates the found item, pauses input and calls OnMgEnd 1.5 seconds later.
 * OnDestroy unloads the bundle.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneMgPileSearch : TSceneCode
{
    [Header("SceneMgPileSearch Properties")]
    public int mgType = 1;

    private float minZ = -9000;

    private float maxZ;

    private QnElement _clue;

    private AssetBundle gameTypes;

    private List<QnAutoDrag> dragElements = new List<QnAutoDrag>();

    protected override void OnOpen()
    {
        TPlainSingleton<QnHudController>.Instance.HideHUD();
        StartCoroutine(SetupGame());        
    }

    IEnumerator SetupGame()
    {
        if (TGlobalSingleton<QnGlobals>.Instance.pendingAction != null && TGlobalSingleton<QnGlobals>.Instance.pendingAction.parameters.Count > 0)
        {
            // TryParse writes 0 into mgType on failure, so the default of 1 has to be restored
            // below.
            if (!int.TryParse(TGlobalSingleton<QnGlobals>.Instance.pendingAction.parameters[0], out mgType))
            {
                Debug.Log("Error parsing MgType, are you sure you typed a number there?");
                mgType = 1;
            }

        }
        else
        {
            // With no parameter, mgType keeps its inspector value.
            Debug.LogError(_activeSceneName + " is missing required MG parameter! MG will revert to default settings.");
        }

        yield return StartCoroutine(TGlobalSingleton<QnGame>.Instance.assetBundleManager.GetAssetBundle("mg_pile_search_" + mgType.ToString("D2"), (bundle) =>
        {
            gameTypes = bundle;
        }, 3));
        // Because the bundle coroutine is awaited above, its callback has set gameTypes before
        // this load. For example, mgType 3 gives bundle mg_pile_search_03 and prefab type_03.
        GameObject gameType = GameObject.Instantiate(gameTypes.LoadAsset<GameObject>("type_" + mgType.ToString("D2")), Element("00_00_mg_pile_search").transform);
        for (int i = 0; i < gameType.transform.childCount; i++)
        {
            if (gameType.transform.GetChild(i).GetComponent<QnAutoDrag>())
            { 
                dragElements.Add(gameType.transform.GetChild(i).GetComponent<QnAutoDrag>());
                dragElements[dragElements.Count - 1].OnPointerDownEvent += OnPiecePointerDown;
                dragElements[dragElements.Count - 1].OnPointerUpEvent += OnPiecePointerUp;
                if (dragElements[dragElements.Count - 1].transform.localPosition.z < maxZ)
                {
                    maxZ = dragElements[dragElements.Count - 1].transform.localPosition.z;
                }

                if (dragElements[dragElements.Count - 1].transform.localPosition.z > minZ)
                {
                    minZ = dragElements[dragElements.Count - 1].transform.localPosition.z;
                }
            }
            else if (gameType.transform.GetChild(i).GetComponent<QnPileItem>())
            {
                // If several children carry QnPileItem, the last one is kept.
                _clue = gameType.transform.GetChild(i).GetComponent<QnElement>();
            }
        }
    }

    private void OnPiecePointerUp(GameObject go)
    {
    }

    private void OnPiecePointerDown(GameObject go)
    {
    }

    public void OnPileItemFound(QnPileItem item)
    {
        if (item.name == "<blabla_nesto_custom>")
        {
            //animacija specificna za ovo rjesenje
        }
        else
        {
            item.Element.Wobble(1, 7.0f, 3);
            item.Element.FadeOut(1, 0, -1, true);
        }
        game.DisableInputFor(1.5f);
        Invoke("OnMgEnd", 1.5f);
    }

    protected override void OnDestroy()
    {
        // Unload(true) also frees the assets loaded from the bundle. The null check covers a scene
        // destroyed before the bundle arrived.
        if (gameTypes != null)
            gameTypes.Unload(true);
    }
}
