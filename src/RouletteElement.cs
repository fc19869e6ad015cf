using UnityEngine;

/// <summary>
/// A roulette prize: its kind (r_type) and argument (r_arg), such as a number of lives.
/// </summary>
public class RouletteElement : MonoBehaviour {
	public string r_type;
	public string r_arg;
}
