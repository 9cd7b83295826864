/*
 * Debug cheat panel. Start builds a chapter button for every chapter in the build except the
 * first, then hides and deactivates the panel. Toggle arms a hold timer, and Update flips
 * visibility once the mouse button has been held for a second; releasing it cancels.
 * UpdateCheatGameplay rebuilds buttons for a gameplay's actions. The remaining methods refill
 * energy, or wipe the profile and return to the splash scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class QnCheats : TSingleton<QnCheats>
{
    public GameObject gameplay_button, gameplay_holder;
    public QnElement buttonHolder;
    public GameObject button;

    bool _shown, _tapped;
    float _countdown;
    
    void Start()
    {
        // Chapters are numbered i + 1, and i = 0 is skipped; with 5 chapters, buttons get the ids
        // "02" to "05", and D2 pads to two digits.
        for (int i = 0; i < TGlobalSingleton<QnGlobals>.Instance.LastChapterInBuild; i++)
        {
            if (i > 0) // skip chapter 1
            {
                var chapterButton = Instantiate(button);
                chapterButton.transform.SetParent(buttonHolder.transform);
                chapterButton.GetComponent<QnCheatGameplay>().id = (i + 1).ToString("D2");
                chapterButton.transform.GetChild(0).GetComponent<TMPro.TextMeshProUGUI>().text = (i + 1).ToString();
            }
        }
        Hide();
        GetComponent<BoxCollider2D>().enabled = false;
        // After Start the panel object itself is inactive; Show and Hide only change its children.
        gameObject.SetActive(false);
    }

    public bool IsVisible()
    {
        return _shown;
    }
    public void Show()
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(true);
            child.gameObject.transform.position = child.gameObject.transform.position;
        }
        _shown = true;
        // The scene script is notified by SendMessage, and a scene without a ShowGameplayCheat
        // method is ignored.
        TGlobalSingleton<QnGame>.Instance.CurrentSceneScript.SendMessage("ShowGameplayCheat",SendMessageOptions.DontRequireReceiver);
    }
    public void Hide()
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }
        _shown = false;
    }

    public void ShowKB()
    {
        TouchScreenKeyboard.Open("", TouchScreenKeyboardType.Default);
    }

    public void Toggle()
    {
        _tapped = true;
        _countdown = 1;
    }

    public void ToggleVisible()
    {
        if (_shown) Hide();
        else Show();
    }

    public void UpdateCheatGameplay(QnGameplay gp)
    {
        // Destroy is deferred to the end of the frame, so childCount stays fixed during the loop
        // and indexing reaches every old child.
        for(int i=0; i< gameplay_holder.transform.childCount; i++)
            Destroy(gameplay_holder.transform.GetChild(i).gameObject);
        for (int i = 0; i < gp.actions.Count; i++)
        {
            var actionButton = Instantiate(gameplay_button);
            actionButton.transform.SetParent(gameplay_holder.transform);
            actionButton.GetComponent<QnCheatGameplay>().id = gp.actions[i].id;
            actionButton.transform.GetChild(0).GetComponent<TMPro.TextMeshProUGUI>().text = gp.actions[i].name;
        }
    }

    void Update()
    {
        // Flipping needs a prior Toggle and the mouse button held on every frame; any frame
        // without the button resets the timer and disarms it.
        if (Input.GetMouseButton(0) && _tapped)
        {
            _countdown -= Time.deltaTime;
            if (_countdown <= 0)
            {
                if (_shown) Hide();
                else Show();
                _countdown = 1;
                _tapped = false;
            }
        }
        else
        {
            _countdown = 1;
            _tapped = false;
        }
    }

    public void RefillEnergy()
    {
        TPlainSingleton<QnHudController>.Instance.UpdateEnergy(100);
    }
    public void ResetProgress()
    {
        TGlobalSingleton<QnGame>.Instance._saveManager.ResetProfile();
        // LoadScene completes on the next frame, so Hide still runs on this panel.
        SceneManager.LoadScene("00_00_splash_screen");
        Hide();
    }
}
