/*
 * Runs the in-level pause panel. It wires the shop, music and sound buttons, and shows the current
 * chapter and level whenever the panel is enabled. The music and sound toggles invert the saved
 * flag, swap the button sprite and UI_Button name to match, and then save the new value.
 */
using UnityEngine;

public class UI_Pause : MonoBehaviour
{
	public tk2dTextMesh levelNumTxt;

	public GameObject inside;

	public tk2dUIItem shopButton;

	public tk2dUIItem musicButton;

	public tk2dUIItem soundsButton;

	private void Start()
	{
		shopButton.OnUp += showShop;
		musicButton.OnUp += switchMusic;
		soundsButton.OnUp += switchSounds;
		updateGraphicsButtonsSoundAndMusic();
	}

	private void showShop()
	{
		// The parent is expected to hold a UI_Level. The scene name is recorded afterwards for the
		// roulette.
		transform.parent.GetComponent<UI_Level>().toShop();
		Game.lastSceneForRoulette = Application.loadedLevelName;
	}

	private void shopHidden(UI_Shop shop)
	{
		shop.toClose_evnt -= shopHidden;
		// Brings the inside panel back half a second after the shop closes, through Invoke by
		// method name.
		Invoke("showInside", 0.5f);
	}

	private void hideInside()
	{
		inside.SetActive(false);
	}

	private void showInside()
	{
		inside.SetActive(true);
	}

	private void updateGraphicsButtonsSoundAndMusic()
	{
		Debug.Log("update graphics mus/sfx");
		if (SavesManager.getI.getMusic())
		{
			musicButton.gameObject.GetComponent<tk2dSprite>().SetSprite("btn_music_on_up");
			musicButton.gameObject.GetComponent<UI_Button>().buttonName = "btn_music_on";
		}
		else
		{
			musicButton.gameObject.GetComponent<tk2dSprite>().SetSprite("btn_music_off_up");
			musicButton.gameObject.GetComponent<UI_Button>().buttonName = "btn_music_off";
		}
		if (SavesManager.getI.getSounds())
		{
			soundsButton.gameObject.GetComponent<tk2dSprite>().SetSprite("btn_sound_on_up");
			soundsButton.gameObject.GetComponent<UI_Button>().buttonName = "btn_sound_on";
		}
		else
		{
			soundsButton.gameObject.GetComponent<tk2dSprite>().SetSprite("btn_sound_off_up");
			soundsButton.gameObject.GetComponent<UI_Button>().buttonName = "btn_sound_off";
		}
	}

	private void switchMusic()
	{
		// The new state is the inverse of the saved flag, and it is saved last, after the sprite
		// and the music controller are updated.
		bool isMusicOn = !SavesManager.getI.getMusic();
		Debug.Log(isMusicOn);
		if (isMusicOn)
		{
			musicButton.gameObject.GetComponent<tk2dSprite>().SetSprite("btn_music_on_up");
			musicButton.gameObject.GetComponent<UI_Button>().buttonName = "btn_music_on";
		}
		else
		{
			musicButton.gameObject.GetComponent<tk2dSprite>().SetSprite("btn_music_off_up");
			musicButton.gameObject.GetComponent<UI_Button>().buttonName = "btn_music_off";
		}
		// The music controller is told only when a "PlaylistController" object exists; otherwise
		// only the button and the save change.
		if (GameObject.Find("PlaylistController"))
		{
			GameMusicController_new.GetI().switchMusicState(isMusicOn);
		}
		else
		{
			Debug.Log("Нет PlaylistController из Главного Меню");
		}
		SavesManager.getI.setMusic(isMusicOn);
	}

	private void switchSounds()
	{
		bool isSoundsOn = !SavesManager.getI.getSounds();
		Debug.Log(isSoundsOn);
		if (isSoundsOn)
		{
			soundsButton.gameObject.GetComponent<tk2dSprite>().SetSprite("btn_sound_on_up");
			soundsButton.gameObject.GetComponent<UI_Button>().buttonName = "btn_sound_on";
		}
		else
		{
			soundsButton.gameObject.GetComponent<tk2dSprite>().SetSprite("btn_sound_off_up");
			soundsButton.gameObject.GetComponent<UI_Button>().buttonName = "btn_sound_off";
		}
		SavesManager.getI.setSounds(isSoundsOn);
	}

	private void OnEnable()
	{
		// Shows "chapter-level", for example chapter 2 and level 5 give "2-5".
		levelNumTxt.text = Game.getI.currentChapter + "-" + Game.getI.currentLevel;
	}
}
