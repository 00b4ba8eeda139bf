/*
 * Orbit state for one particle: a random start angle and speed, a position on a circle in the XZ
 * plane, and a rotate step that moves the angle forward and jitters the radius within Test's
 * limits.
 */
using UnityEngine;

public class particleSettings
{
	public particleSettings(float r)
	{
		radius = r;
		angle = Random.value * 2 * Mathf.PI;
		speed = Random.value * Mathf.Sqrt(radius);
	}
	public float angle {get;set;}
	public float radius {get;set;}
	public float speed {get;set;}
	public Vector3 getPosition()
	{
		return radius*new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle));
	}
	public void rotate()
	{
		angle+= Time.deltaTime * speed/10f;
		if(angle >2*Mathf.PI)
		{
			angle-=2*Mathf.PI;
		}
		radius+=Random.value *0.2f-0.1f;
		if(radius>Test.MaxRadius) radius=Test.MaxRadius;
		if(radius<Test.MinRadius) radius=Test.MinRadius;
	}
}
