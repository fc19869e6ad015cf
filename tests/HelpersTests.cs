/*
 * Tests small UI and platform helpers in the main menu. Objects are placed through a local Place
 * that, unlike LevelHost.Place, does not parent them to level_container. Assertions read back
 * position, Screen, Cursor, Application and font state after each helper has woken.
 */
using UnityEngine;
using Xunit;

public class HelpersTests
{
	/// <summary>
	/// Setting the object inactive and then back to its parsed state, then stepping once, lets its
	/// components wake and run a frame before the test reads them.
	/// </summary>
	static GameObject Place(string description)
	{
		var go = Prefabs.Parse(description.Split('\n'), "test");
		bool active = go.activeSelf;
		go.SetActive(false);
		go.SetActive(active);
		Engine.Step();
		return go;
	}

	[Fact]
	public void Layout_and_cursor_helpers_place_turn_and_point_as_set()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();
		var camera = Place("tk2dCamera [tag=MainCamera]\n  + Camera\n  + tk2dCamera\n  Anchor (UpperLeft) [pos=-8,5,0]");
		// numOfAnchor 7 moves the corner onto the camera's UpperLeft anchor at (-8, 5) while
		// keeping its own z of 3.
		var corrected = Place("corner [pos=0,0,3]\n  + UI_CorrectUtil\n      numOfAnchor = 7");
		Assert.Equal(new Vector3(-8, 5, 3), corrected.transform.position);

		var side = Place("side\n  + SideOverlay");
		Assert.False(side.activeSelf);
		Place("orientation\n  + Orientation");
		Assert.Equal(ScreenOrientation.AutoRotation, Screen.orientation);
		Assert.False(Screen.autorotateToPortrait);

		var link = Place("link\n  + tk2dUIItem\n  + CustomURLButton\n      customUrl = https://example.invalid/more");
		link.GetComponent<tk2dUIItem>().Tap();
		Assert.Contains("https://example.invalid/more", Application.openedURLs);

		// The cursor is checked on a desktop platform. The mouse is put over the 4 by 4 click zone
		// at the world origin, which must switch the cursor to the hand animation and hide the
		// system cursor.
		Application.platform = RuntimePlatform.WindowsPlayer;
		var cursor = Place("cursor\n  + UICursor\n  graphix\n    + SkeletonAnimation");
		Place("zone\n  + BoxCollider\n      size = (4, 4, 1)\n  + UI_TouchClickZone");
		Input.mousePosition = camera.GetComponent<Camera>().WorldToScreenPoint(Vector3.zero);
		Engine.Step();
		Assert.Equal("hand", cursor.GetComponent<UICursor>().graphix.AnimationName);
		Assert.False(Cursor.visible);
	}

	[Fact]
	public void Fonts_and_localized_skeletons_follow_the_language()
	{
		if (Fresh.Rerun(this)) return;
		Host.ToMainMenu();
		var fonts = Place("fonts\n  + GlobalFontsHolder");
		var label = Place("label\n  + tk2dTextMesh\n  + LocalizationMultiTypeText\n      fontNames = [en, ru]");
		var font = new tk2dFontData { name = "cyrillic" };
		// The second font, at index 1, pairs with the ru entry of fontNames.
		label.GetComponent<LocalizationMultiTypeText>().fontsData = new[] { new tk2dFontData(), font };
		var sign = Place("sign\n  + SkeletonAnimation\n  + UI_localozatedSkeleton");
		Assert.Equal("en", sign.GetComponent<SkeletonAnimation>().initialSkinName);

		LanguageManager.Instance.ChangeLanguage("ru");
		Assert.Same(font, label.GetComponent<tk2dTextMesh>().font);
		Assert.Equal("ru", sign.GetComponent<SkeletonAnimation>().skeleton.Skin.Name);
		// The fonts holder must survive the load of the rooms menu scene.
		GlobalScenesManager.instance.toRoomsMenu(null);
		Host.RunUntilScene("choose_rooms");
		Assert.True(fonts != null);
	}
}
