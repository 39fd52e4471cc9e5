/*
 * A pickup object. PickUpGift disables its box collider and starts DoPickUpGift, which applies the
 * gift once: a heart restores half the turret's max HP and energy adds 500 MP. It then plays a
 * sound loaded from Resources, hides the sprite and destroys the object after 1.5 seconds.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Gift object controller.
/// </summary>
public class GiftController : MonoBehaviour 
{
	private GameObject go;
	private Transform tr;
	public GameObject uiPreGift;
	public tGifts TypeGift;
	/// <summary>
	/// Guards the reward so that a second coroutine start cannot apply it twice.
	/// </summary>
	bool Gifted = false;
	public SpriteRenderer spGift;

	

	void Awake()
	{
		go = gameObject;
		tr = transform;

		
	}

	void LateUpdate()
	{
		if(GV.GameStatus != tStatus.run && GV.GameStatus != tStatus.boss && GV.GameStatus != tStatus.midboss) return;


		
	}

	IEnumerator DoPickUpGift()
	{
		if(Gifted == false)
		{
			Gifted = true;
			

			string aName = string.Empty;
			if(TypeGift == tGifts.heart)
			{
				GV.GM.TurretC.ChangeHP(GV.GM.TurretC.maxHP / 2);
				aName = "Audio/s_" + TypeGift.ToString();
			}

			if(TypeGift == tGifts.energy)
			{
				GV.GM.TurretC.ChangeMP(500);
				aName = "Audio/s_" + tGifts.heart.ToString();
			}

			// Only a gift type that set a clip name plays a sound, and a clip that fails to load
			// is skipped.
			if(TypeGift != tGifts.none && aName != string.Empty)
			{
				AudioClip pickupClip = Resources.Load(aName) as AudioClip;
				if(pickupClip)
				{
					AudioSource.PlayClipAtPoint(pickupClip, 
					                            tr.position, GV.vSave.VolumeSound);
				}
			}

			if(uiPreGift)
			{
				Destroy(uiPreGift);
			}

			spGift.enabled = false;
			
			// The object stays alive for 1.5 seconds so the pickup sound can finish before it is
			// destroyed.
			yield return new WaitForSeconds(1.5f);

			Destroy(go);
		}
	}
	
    public void PickUpGift()
		{
			go.GetComponent<BoxCollider>().enabled = false;
			StartCoroutine("DoPickUpGift");
    }
}
