/*
 * Places fireballs and a fireworks rocket across six horizontal slots. initial and createWaypoints
 * must run first to set the boss, bob and the slot positions. createFireball spawns one fireball
 * per slot except a gap chosen beside bob, and Update waits until no fireball is left before
 * spawning fireworks and having the boss launch its rocket 0.1 s later.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelWaveKvakerGenerator : MonoBehaviour {

	GameObject boss;
	GameObject bob;
	private bool isFireballsCreated = false;
	public GameObject fireworks;
	public GameObject fireball;

	public void initial()
	{
		boss = GameObject.Find("boss_kvaker");
		bob = GameObject.Find("bob");
	}

	// Создание точек для проверки координат
	private List<float> waypoints = new List<float>();
	private float[] range = new float[2]{0.8f, 6.6f};

	// Создание необходимого кол-ва точек
	public void createWaypoints (int points)
	{
		float distance = (range[1] - range[0]) / points;

		waypoints.Add(range[0]);
		for (int i = 1; i < points; i++) 
		{
			float waypoint = range[0] + i * distance;
			waypoints.Add(waypoint);
		}
		waypoints.Add(range[1]);
	}

	public List<float> Waypoint
	{ get { return waypoints; } }

	// Создаем маску, где 1 - порождаемый объект, 0 - пропуск
	private int[] createMaskForFireballs()
	{
		int[] mask = new int[6]{1,1,1,1,1,1};

		int posBob = checkPointBob();
		int point = 0;
		if (!bob.GetComponent<BobController>().isFlipped)
		{
			point = posBob + 2;

			if (point > mask.Length-1)
			{
				point = posBob - 1;
			}

			if (posBob == mask.Length-1)
			{
				point = posBob - 2;
			}
		}
		else if (bob.GetComponent<BobController>().isFlipped)
		{
			point = posBob - 2;

			if (point < 0)
			{
				point = posBob + 1;
			}

			if (posBob == 0)
			{
				point = posBob + 2;
			}
		}

		mask[point] = 0;
		return mask;
	}

	/// <summary>
	/// Реализация генерации огненных шаров по маске, созданной выше
	/// </summary>
	public void createFireball()
	{
		createFireballsByMask(createMaskForFireballs());
	}

	private void createFireballsByMask(int[] mask)
	{
		for (int i = 0; i < mask.Length; i++) 
		{
			if (mask[i] != 0) 
			{
				Vector3 positionVector = new Vector3(waypoints[i], 0.91f, -3);
				GameObject fireballObject = GameObject.Instantiate(fireball, positionVector, Quaternion.identity) as GameObject;
				fireballObject.transform.parent = GameObject.Find("level_container").transform;
				fireballObject.SetActive(true);
				// Staggers slots by a sixth of a second each, so slot 5 shows its shadow at about
				// 0.83 s and falls at about 4.83 s.
				float timeBeforeShadow = i * 1f/6f;
				// Меняем порядок Z для того, чтобы вспышки фейрверка были под текущим объектом
				GameObject objectWithAnimation = fireballObject.transform.Find("goFireball").gameObject;
				objectWithAnimation.transform.position = new Vector3(objectWithAnimation.transform.position.x, 7.5f, -11.5f);
				objectWithAnimation.GetComponent<LevelFireballWithShadow>().timeBeforeShadow = timeBeforeShadow;
				objectWithAnimation.GetComponent<LevelFireballWithShadow>().timeBeforeFalling = timeBeforeShadow + 4;
			}
		}
		isFireballsCreated = true;
	}

	public void createFireworks()
	{
		GameObject fireworksObj = GameObject.Instantiate(fireworks, new Vector3(waypoints[randomRocket()], 0.91f, -3), Quaternion.identity) as GameObject;
		fireworksObj.transform.parent = GameObject.Find("level_container").transform;
		fireworksObj.SetActive(true);
		GameObject rocket = fireworksObj.transform.Find("Rocket").gameObject;
		// Меняем порядок Z для того, чтобы вспышки фейрверка были под текущим объектом
		rocket.transform.position = new Vector3(rocket.transform.position.x, 7.5f, -11.5f);
		rocket.GetComponent<LevelRocketForKvaker>().timeBeforeShadow = 0.1f;
	}

	// Генерация вспышек фейрверков в стороне противоположной босса и игрока
	private int randomRocket()
	{
		// One redraw if the slot is bob's or the boss's; if it is still bob's, it shifts one up,
		// or from 5 to 4.
		int slot = Random.Range(0, 6);
		if ((slot == checkPointBob()) || (slot == boss.GetComponent<LevelKvakerBoss>().GetPos))
		{
			slot = Random.Range(0, 6);
		}
		if (slot == checkPointBob())
		{
			slot += 1;
			if (slot >= 6)
			{
				slot -= 2;
			}
			else if (slot <= 0)
			{
				slot += 2;
			}
		}
		return slot;
	}
	/// <summary>
	/// Checks the numpoint bob.
	/// </summary>
	/// <returns>The numpoint bob.</returns>
	private int checkPointBob()
	{
		float posBob = bob.gameObject.transform.position.x;
		float distance = Vector2.Distance(new Vector2(waypoints[0], 0), new Vector2(waypoints[1], 0));
		int numberpoint = 0;
		foreach (float waypoint in waypoints)
		{
			var startPosition = waypoint - (distance / 2);
			var endPosition = waypoint + (distance / 2);

			if ((posBob >= startPosition) && posBob <= endPosition)
			{
				return numberpoint;
			}
			numberpoint += 1;
		}
		return -1;
	}

	void Update()
	{
		// Clearing the flag makes the fireworks spawn only once per wave.
		if (isFireballsCreated && FindObjectsOfType<LevelFireballWithShadow>().Length == 0)
		{
			createFireworks();
			isFireballsCreated = false;
			boss.GetComponent<LevelKvakerBoss>().Invoke("LaunchRocket", 0.1f);
		}
	}
}
