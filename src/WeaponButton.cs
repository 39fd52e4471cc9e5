/*
 * Holds the UI references and weapon type for one weapon button clone, which UIManager builds and
 * reads on click.
 */
using UnityEngine;

public class WeaponButton : MonoBehaviour {
	
	public UILabel		cCosts;
	public UISprite		cBG;
	public UISprite		cImageWeapon;
    public tWeapons TypeWeapon;
	public GameObject   Btn;
	public int II;
	public int JJ;
	
	public UISprite cLockImg;
	public UILabel	cLvl;
	public GameObject cAuto;
	public GameObject cReloader;
	
}
