/*
 * Empty component; its Start and Update do nothing.
 */
using UnityEngine;

public class Dialog : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
