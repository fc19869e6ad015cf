/*
 * Shows the remaining life count, or an infinity icon in premium games, and hides itself for
 * chapter 0 levels up to 4. For non-premium games it reloads the count from SavesManager whenever
 * restore_life_to_default is posted.
 */
using UnityEngine;

public class UI_LevelLifePanel : MonoBehaviour
{
	private tk2dTextMesh _text;

	private void Awake()
	{
		if(Game.getI.currentChapter == 0 && Game.getI.currentLevel <= 4)
		{
			// A deactivated object doesn't receive Start, so the unset _text is never used.
			gameObject.SetActive(false);
		}
		else
		{
			_text = transform.Find("text").GetComponent<tk2dTextMesh>();
			if (SavesManager.getI.premiumGame)
			{
				return;
			}
			NotificationCenter.getI.addCallback("restore_life_to_default", updateImages);
		}
	}

	private void Start()
	{
		if (SavesManager.getI.premiumGame)
		{
			_text.gameObject.SetActive(false);
			transform.Find("infinity").gameObject.SetActive(true);
		}
		else
		{
			loadLife();
		}
	}

	private void OnDestroy()
	{
		NotificationCenter.getI.removeCallback("restore_life_to_default", updateImages);
	}

	private void updateImages(Object arg)
	{
		loadLife();
	}

	private void loadLife()
	{
		_text.text = "x " + SavesManager.getI.getLife().ToString();
		_text.Commit();
	}
}
