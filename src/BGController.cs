/*
 * Gives a background layer a random start tilt, then on each physics step during run, boss or
 * midboss turns it slightly about an axis perpendicular to GV.TerrClick.
 */
using UnityEngine;

public class BGController : MonoBehaviour {
	private GameObject go;
	private Transform tr;
	private float rotationSpeed=0.4f;	//paralax layer rotation speed

	public void Init () {
		go=gameObject;
		tr=transform;
		tr.RotateAround(tr.position, new Vector3(Random.Range(-2,2), Random.Range(-2,2),0), Random.Range(-180,180));
	}
	void FixedUpdate () {
		if(GV.GameStatus!=tStatus.run&&GV.GameStatus!=tStatus.boss&&GV.GameStatus!=tStatus.midboss) return;
		float angle=Vector3.Angle(tr.position, GV.TerrClick+tr.position);
		if(angle!=0) {
			// Step is LerpAngle(0,-2,0.4) = -0.8 degrees, times Deg2Rad, about -0.014 radians per
			// step.
			tr.RotateAround(tr.position, new Vector3(GV.TerrClick.y,-GV.TerrClick.x,0), Mathf.LerpAngle(0, -2, rotationSpeed)*Mathf.Deg2Rad);
		}
	}
}
