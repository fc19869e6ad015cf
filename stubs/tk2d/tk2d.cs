// Stand-in for 2D Toolkit (tk2d, global namespace): sprites keep their sprite name, color, scale and
// sizes; text meshes keep their text; tk2dUIItem raises its events when the host taps it (only while
// its object is active, it is enabled and its collider, if any, is on); a tapped text input takes the
// typed text; the tk2d camera is a plain camera of fixed resolution.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
}

public class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField] string spriteName = "";
	[SerializeField] Color spriteColor = Color.white;
	[SerializeField] Vector3 spriteScale = Vector3.one;
	public Color color { get { return spriteColor; } set { spriteColor = value; } }
	public Vector3 scale { get { return spriteScale; } set { spriteScale = value; } }
	public bool FlipX { get { return spriteScale.x < 0; } set { spriteScale.x = Math.Abs(spriteScale.x) * (value ? -1 : 1); } }
	public tk2dSpriteDefinition CurrentSprite { get { return new tk2dSpriteDefinition { name = spriteName }; } }
	public void SetSprite(string name) { spriteName = name; }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 size = new Vector2(100, 100);
	public Vector2 dimensions { get { return size; } set { size = value; } }
}

public class tk2dTiledSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 size = new Vector2(100, 100);
	public Vector2 dimensions { get { return size; } set { size = value; } }
}

public class tk2dFontData : UnityEngine.Object { }

public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField] string textValue = "";
	[SerializeField] Color textColor = Color.white;
	[SerializeField] tk2dFontData fontData;
	public string text { get { return textValue; } set { textValue = value ?? ""; } }
	public Color color { get { return textColor; } set { textColor = value; } }
	public tk2dFontData font { get { return fontData; } set { fontData = value; } }
	public void Commit() { }
	public int NumTotalCharacters() { return textValue.Length; }
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public string CurrentClipName { get; private set; }
	public void Play(string name) { CurrentClipName = name; }
}

public class tk2dCameraResolutionOverride
{
	public int width = 1280, height = 720;
	public float scale = 1f;
}

public class tk2dCamera : MonoBehaviour
{
	static tk2dCamera instance;
	readonly tk2dCameraResolutionOverride resolutionOverride = new tk2dCameraResolutionOverride();
	void Awake() { instance = this; }
	/// <summary>The scene's tk2d camera; a plain one is made when the scene has none.</summary>
	public static tk2dCamera Instance
	{
		get
		{
			if (instance == null) instance = FindObjectOfType<tk2dCamera>();
			if (instance == null)
			{
				var go = new GameObject("tk2dCamera");
				go.AddComponent<Camera>();
				instance = go.AddComponent<tk2dCamera>();
			}
			return instance;
		}
	}
	public Camera ScreenCamera { get { return GetComponent<Camera>() ?? gameObject.AddComponent<Camera>(); } }
	public tk2dCameraResolutionOverride CurrentResolutionOverride { get { return resolutionOverride; } }
}

public static class tk2dSystem
{
	public static string CurrentPlatform { get; set; } = "1x";
}

public class tk2dUIItem : MonoBehaviour
{
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName = "";

	public event Action OnDown, OnUp, OnClick, OnHoverOver, OnHoverOut;
	public event Action<tk2dUIItem> OnUpUIItem;

	public bool IsPressed { get; private set; }

	void Send(string method)
	{
		if (sendMessageTarget != null && !string.IsNullOrEmpty(method)) sendMessageTarget.SendMessage(method, this, SendMessageOptions.RequireReceiver);
	}

	Vector3 ScreenPosition
	{
		get
		{
			var camera = Camera.main;
			return camera == null ? new Vector3(Screen.width / 2f, Screen.height / 2f) : camera.WorldToScreenPoint(transform.position);
		}
	}

	/// <summary>A touch goes down on this item (the engine's mouse goes down there, and up where it
	/// is when the touch is lifted); false when the item can't take touches.</summary>
	public bool Press()
	{
		if (!enabled || !gameObject.activeInHierarchy) return false;
		var area = GetComponent<Collider>();
		if (area != null && !area.enabled) return false;
		Input.MouseDown(ScreenPosition);
		IsPressed = true;
		OnDown?.Invoke();
		return true;
	}

	/// <summary>The touch is lifted over this item.</summary>
	public void Release()
	{
		if (!IsPressed) return;
		IsPressed = false;
		Input.MouseUp(Input.mousePosition);
		OnUp?.Invoke(); OnUpUIItem?.Invoke(this);
		OnClick?.Invoke(); Send(SendMessageOnClickMethodName);
	}

	/// <summary>A whole tap: down, then up over the item.</summary>
	public bool Tap()
	{
		if (!Press()) return false;
		Release();
		return true;
	}

}

/// <summary>A text field: the one tapped last takes the keyboard's text (Input.inputString), up to its length.</summary>
public class tk2dUITextInput : MonoBehaviour
{
	static tk2dUITextInput focused;
	[SerializeField] string textValue = "";
	public int maxCharacterLength = 30;
	public string Text { get { return textValue; } set { textValue = value ?? ""; } }
	void Awake() { var item = GetComponent<tk2dUIItem>(); if (item != null) item.OnClick += () => focused = this; }
	void Update()
	{
		if (focused != this || Input.inputString.Length == 0) return;
		Text += Input.inputString;
		if (Text.Length > maxCharacterLength) Text = Text.Substring(0, maxCharacterLength);
	}
}

namespace tk2dRuntime.TileMap { }
namespace tk2dUI { }
