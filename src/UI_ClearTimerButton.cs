/*
 * Button that either ends the lives timer or, when killLife is set, takes one life away through
 * Free2PlayManager.
 */
using UnityEngine;

public class UI_ClearTimerButton : MonoBehaviour {

    private tk2dUIItem button;
    public bool killLife;

	// Use this for initialization
	void Start () {
        button = GetComponent<tk2dUIItem>();
        // The choice is made once here, so changing killLife after Start does not switch the
        // handler.
        if (!killLife){
            button.OnDown += Button_OnDown;
        }
        else
        {
            button.OnDown += Button2_OnDown;
        }
	}

    void Button_OnDown()
    {
        
        Debug.Log("Обнуляем таймер");
        Free2PlayManager.instance.endTimer();
            
    }

    void Button2_OnDown()
    {
        Debug.Log("Минус жизнь");
        Free2PlayManager.instance.DisposeLive();
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
