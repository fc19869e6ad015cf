/*
 * Shows a localized hint bubble that slides and fades in on one notification, then slides and
 * fades out on another and destroys itself. configurate converts both offsets from hundredths to
 * world units, raises the bubble by offsetY and hides the sprite and text. fadeInAnim then brings
 * the bubble back down while fading it in. Text comes from the localization key or, when
 * customLocKit is set, from a prebuilt child named after the current language. Sprite and text run
 * as separate coroutines that share the speed fields, and hide stops the fade-ins before starting
 * the fade-outs.
 */
using System.Collections;
using UnityEngine;

public class LevelBubbleHint : LevelObject
{
	public const int TO_ANIMATE = 0;

	public const int TO_HIDE = 1;

	public const int TO_HIDE_AGAIN = 2;

	public string localizationKey;

	public Transform customLocKit;

	public float offsetY;

	public float showTime;

	public float hideOffsetY;

	public float hideTime;

	private tk2dSprite graphics;

	private tk2dTextMesh hintText;

	private bool isShowed;

	private float moveSpeed;

	private float alphaSpeed;

	private float textAlphaSpeed;

	/// <summary>
	/// Guarded by isShowed, and forcedAnimate calls it only for a bubble not configured yet;
	/// running it twice would divide the offsets by 100 again and shift the bubble twice.
	/// </summary>
	public override void configurate()
	{
		base.configurate();
		if (isShowed)
		{
			return;
		}
		// Offsets are authored in hundredths, so an offsetY of 50 becomes 0.5 world units.
		offsetY /= 100f;
		hideOffsetY /= 100f;
		// The bubble starts raised by offsetY so that fadeInAnim can move it down by the same
		// amount, back to where it was placed.
		transform.position += new Vector3(0f, offsetY);
		graphics = transform.Find("graphics").GetComponent<tk2dSprite>();
		graphics.gameObject.SetActive(false);
		if (customLocKit == null)
		{
			hintText = transform.Find("hint_text").GetComponent<tk2dTextMesh>();
			hintText.gameObject.SetActive(false);
			// Literal backslash-n sequences in the localized string become real line breaks;
			// Commit rebuilds the mesh with the new text.
			hintText.text = LanguageManager.Instance.GetTextValue(localizationKey).Replace("\\n", "\n");
			hintText.Commit();
		}
		else
		{
			// The custom kit holds one text mesh per language, found by the current language name,
			// so no text is assigned here.
			hintText = customLocKit.Find(LanguageManager.Instance.language).GetComponent<tk2dTextMesh>();
			hintText.gameObject.SetActive(false);
		}
	}

	public override void addEventsToNotificationCenter()
	{
		base.addEventsToNotificationCenter();
		// Each callback is registered only when its slot is enabled on the level item; both hide
		// slots lead to the same handler.
		if (levelItem.ownEventsEnable[TO_ANIMATE])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[TO_ANIMATE], animate);
		}
		if (levelItem.ownEventsEnable[TO_HIDE])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[TO_HIDE], hide);
		}
		if (levelItem.ownEventsEnable[TO_HIDE_AGAIN])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[TO_HIDE_AGAIN], hide);
		}
	}

	protected override void removeEventsFromNotificationCenter()
	{
		base.removeEventsFromNotificationCenter();
		NotificationCenter.getI.removeCallback(levelItem.ownEvents[TO_ANIMATE], animate);
		NotificationCenter.getI.removeCallback(levelItem.ownEvents[TO_HIDE], hide);
		NotificationCenter.getI.removeCallback(levelItem.ownEvents[TO_HIDE_AGAIN], hide);
	}

	private void animate(object sender)
	{
		// The handler unsubscribes itself, so a repeated notification does not restart the
		// fade-in.
		NotificationCenter.getI.removeCallback(levelItem.ownEvents[TO_ANIMATE], animate);
		isShowed = true;
		StartCoroutine("fadeInAnim");
		StartCoroutine("fadeInTextAnim");
	}

	public void forcedAnimate()
	{
		if (graphics == null) configurate();
		isShowed = true;
		StartCoroutine("fadeInAnim");
		StartCoroutine("fadeInTextAnim");
	}

	private IEnumerator fadeInAnim()
	{
		// Speeds are chosen so that the move and the fade both take showTime seconds. For example,
		// offsetY 0.5 with showTime 0.25 gives 2 units per second and an alpha gain of 4 per
		// second.
		moveSpeed = Mathf.Abs(offsetY / showTime);
		alphaSpeed = 1f / showTime;
		Vector3 targetPosition = transform.position + new Vector3(0f, 0f - offsetY);
		graphics.gameObject.SetActive(true);
		graphics.color = new Color(255f, 255f, 255f, 0f);
		while (true)
		{
			transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveSpeed * Time.deltaTime);
			graphics.color = new Color(255f, 255f, 255f, graphics.color.a + alphaSpeed * Time.deltaTime);
			yield return Time.deltaTime;
			// The check comes after the yield, so at least one frame runs. The loop ends only when
			// alpha has reached 1 and the bubble sits exactly on the target, which MoveTowards
			// reaches without overshooting.
			if (graphics.color.a >= 1f && transform.position == targetPosition)
			{
				break;
			}
		}
	}

	private IEnumerator fadeInTextAnim()
	{
		textAlphaSpeed = 1f / showTime;
		hintText.gameObject.SetActive(true);
		hintText.color = new Color(hintText.color.r, hintText.color.g, hintText.color.b, 0f);
		hintText.Commit();
		while (true)
		{
			hintText.color = new Color(hintText.color.r, hintText.color.g, hintText.color.b, hintText.color.a + textAlphaSpeed * Time.deltaTime);
			hintText.Commit();
			yield return Time.deltaTime;
			// The text fade ends on alpha alone, independently of the sprite coroutine.
			if (hintText.color.a >= 1f)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Stopping the fade-ins keeps them from fighting the fade-outs over position and alpha. The
	/// fade-outs restart from full opacity at the current position.
	/// </summary>
	public void hide(object sender)
	{
		StopCoroutine("fadeInAnim");
		StopCoroutine("fadeInTextAnim");
		StartCoroutine("fadeOutAnim");
		StartCoroutine("fadeOutTextAnim");
	}

	private IEnumerator fadeOutAnim()
	{
		moveSpeed = Mathf.Abs(hideOffsetY / hideTime);
		alphaSpeed = 1f / hideTime;
		// Hiding moves the bubble by hideOffsetY from wherever it currently is, not from its
		// placed position.
		Vector3 targetPosition = transform.position + new Vector3(0f, hideOffsetY);
		graphics.color = new Color(255f, 255f, 255f, 1f);
		while (true)
		{
			transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveSpeed * Time.deltaTime);
			graphics.color = new Color(255f, 255f, 255f, graphics.color.a - alphaSpeed * Time.deltaTime);
			yield return Time.deltaTime;
			// Only alpha ends this loop. Movement and fade both last hideTime, so they finish
			// together.
			if (graphics.color.a <= 0f)
			{
				break;
			}
		}
		// Destroying the object also ends fadeOutTextAnim, because that coroutine runs on this
		// component.
		Destroy(gameObject);
	}

	private IEnumerator fadeOutTextAnim()
	{
		textAlphaSpeed = 1f / hideTime;
		hintText.color = new Color(hintText.color.r, hintText.color.g, hintText.color.b, 1f);
		hintText.Commit();
		while (true)
		{
			hintText.color = new Color(hintText.color.r, hintText.color.g, hintText.color.b, hintText.color.a - textAlphaSpeed * Time.deltaTime);
			hintText.Commit();
			yield return Time.deltaTime;
			if (hintText.color.a <= 0f)
			{
				break;
			}
		}
	}
}
