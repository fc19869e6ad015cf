/*
 * Runs a secret unlock panel: each of five buttons appends a letter to a typed sequence, and when
 * that sequence equals the target string a saved flag is set and the devmode object is shown. If
 * the flag is already saved, Start shows devmode at once and leaves the letter buttons unwired.
 * The close button raises toClose_evnt only while isEnabled is true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class UI_Localizators : MonoBehaviour
{
    
    [HideInInspector] public bool isEnabled = false;

    public tk2dUIItem closeButton;
    public GameObject devmode;
    private string righttext = "abcde";
    private string currenttext = String.Empty;
    
    
    public List<tk2dUIItem> buttons;
    public event Action<UI_Localizators> toClose_evnt;

    // Use this for initialization
    void Start()
    {
        closeButton.OnUp += close;

        if (SavesManager.getI.SecretButton)
        {
            devmode.gameObject.SetActive(true);
        }
        else
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                buttons[i].gameObject.AddComponent<BoxCollider>();
            }
            // Expects at least five entries in buttons, in the order a to e.
            buttons[0].OnUp += AButton;
            buttons[1].OnUp += BButton;
            buttons[2].OnUp += CButton;
            buttons[3].OnUp += DButton;
            buttons[4].OnUp += EButton;
        }

    }

    private void OnDestroy()
    {
        buttons[0].OnUp -= AButton;
        buttons[1].OnUp -= BButton;
        buttons[2].OnUp -= CButton;
        buttons[3].OnUp -= DButton;
        buttons[4].OnUp -= EButton;
    }

    void close()
    {
        // Presses on close are ignored until another component sets isEnabled.
        if (!isEnabled)
            return;
        if (toClose_evnt != null)
            toClose_evnt(this);
    }

    public void AButton()
    {
        Debug.Log("sdf");
        currenttext += "a";
        checkText();
    }

    public void BButton()
    {
        currenttext += "b";
        checkText();
    }

    public void CButton()
    {
        currenttext += "c";
        checkText();
    }
    public void DButton()
    {
        currenttext += "d";
        checkText();
    }
    public void EButton()
    {
        currenttext += "e";
        checkText();
    }

    private void checkText()
    {
        // With equal lengths, IndexOf finds a match only at index 0, so this is a whole-string
        // equality test. For example, the sequence "abcdd" is cleared on its fifth press.
        if (righttext.Length == currenttext.Length)
        {
            if (righttext.IndexOf(currenttext) == -1)
                clearString();
            else unlockSecretButton();
        }
        else if(currenttext.Length > righttext.Length)
        {
            clearString();
        }
    }

    private void clearString()
    {
        Debug.Log("clearString");
        currenttext = String.Empty;
    }

    private void unlockSecretButton()
    {
        Debug.Log("YouUnlockButton");
        SavesManager.getI.SecretButton = true;
        devmode.gameObject.SetActive(true);
    }
}
