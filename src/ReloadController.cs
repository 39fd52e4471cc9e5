/*
 * Shows a weapon button's cooldown. StartReload disables the button's collider and sets the timer
 * from the weapon's ReloadCooldown. LateUpdate counts the timer down and empties ReloadSprite from
 * 1 toward 0. EndReload then re-enables the button and deactivates this object.
 */
using UnityEngine;

public class ReloadController : MonoBehaviour
{
    public GameObject Btn;

    private float reloadTimer;
    private float reloadCooldown;
    public UISprite ReloadSprite;

    public void StartReload()
    {
        // Reloads start and tick only while the game status is run, boss or midboss; in other
        // states the timer is frozen.
        if (GV.GameStatus != tStatus.run && GV.GameStatus != tStatus.boss && GV.GameStatus != tStatus.midboss)
        {
            return;
        }

        // A reload already running is not restarted.
        if (reloadTimer > 0)
        {
            return;
        }
        Btn.GetComponent<BoxCollider>().enabled = false;
        reloadTimer = 0;
        reloadCooldown = 0;

        // The cooldown is looked up by the II index of the WeaponButton on the button's parent.
        reloadCooldown = GV.LevelWeapons[Btn.transform.parent.GetComponent<WeaponButton>().II].ReloadCooldown;

        reloadTimer = reloadCooldown;
        ReloadSprite.fillAmount = 1;
    }

    void LateUpdate()
    {
        if (GV.GameStatus != tStatus.run && GV.GameStatus != tStatus.boss && GV.GameStatus != tStatus.midboss)
        {
            return;
        }

        // Fill is remaining over total: a 3-second cooldown after 1.5 seconds shows 0.5.
        ReloadSprite.fillAmount = reloadTimer / reloadCooldown;
        if (reloadTimer > 0)
        {
            reloadTimer -= Time.deltaTime;
        }
        else
        {
            EndReload();
        }
    }

    void EndReload()
    {
        Btn.GetComponent<BoxCollider>().enabled = true;
        // Setting the timer to -1 lets the next StartReload pass its running check. Because this
        // object is deactivated, LateUpdate stops until something reactivates it.
        reloadTimer = -1;
        gameObject.SetActive(false);        
    }
}
