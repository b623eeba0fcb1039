/*
 * Cycles a Light's color forward then back along a gradient, taking _color_change_time seconds for
 * each direction.
 */
using UnityEngine;

public class LightColorChanger : MonoBehaviour 
{
	public Gradient _gradient;

	protected Light _light;
	public float _color_change_time = 5f;

	void Start () 
	{
		_light = GetComponent< Light > ();
	}

	void Update () 
	{
		float completion_time = Mathf.PingPong (Time.time / _color_change_time, 1f);
		_light.color = _gradient.Evaluate (completion_time);
	}
}
