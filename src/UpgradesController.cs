/*
 * Builds the weapon upgrade screen from GV.vWeapon.Weapons and carries out purchases. InitButtons
 * rebuilds one button per non-null, Visible cell. OnButton fills the preview for a clicked cell
 * and prices it. OnUpgradeBtn spends that price, raises the level, may unlock the next cell in the
 * row, saves, rebuilds and reselects. OnUpgradeBtn uses the selection and cost stored by an
 * earlier OnButton.
 */
using UnityEngine;
using System.Collections.Generic;


public class UpgradesController : MonoBehaviour
{
    public GameObject PreUpgradeButton;
    public UILabel CntEyes;
    public GameObject uiPreview, uiPreviewLock, uiPreviewUpgBtn;
    public UISprite uiPreviewSprite;
    public UILabel uiPreviewName;
    public UILabel uiPreviewComent;
    public UILabel uiPreviewCost;
    private WeaponButton SelectedWeaponBtn;
    private WeaponSerializer SelectedWeapon;
    private int SelectedCost;
    public List<GameObject> UpgradeButtons = new List<GameObject>();

    public void InitButtons()
    {
        if (uiPreview.activeSelf)
        {
            uiPreview.SetActive(false);
        }

        // Destroys buttons from earlier builds so repeated calls do not stack duplicates.
        foreach (GameObject _go in UpgradeButtons)
        {
            DestroyObject(_go);
        }
        UpgradeButtons.Clear();




        int TypeCounter = 0;
        int TreeCounter = 0;

        WeaponSerializer[,] WeaponsArray = GV.vWeapon.Weapons;
        CntEyes.text = GV.vWeapon.CntEyes.ToString();

        for (int i = 0; i < 20; i++)
        {
            TreeCounter = 0;
            // TreeCounter restarts per row, so each row's visible cells stack from the template's
            // height.
            for (int j = 0; j < 10; j++)
            {
                if (GV.vWeapon.Weapons[i, j] != null)
                {
                    if (WeaponsArray[i, j].Visible)
                    {
                        GameObject newButton = Instantiate(PreUpgradeButton);

                        newButton.SetActive(true);
                        newButton.transform.parent = PreUpgradeButton.transform.parent;
                        newButton.transform.localScale = PreUpgradeButton.transform.localScale;
                        newButton.transform.localPosition = PreUpgradeButton.transform.localPosition;

                        WeaponButton WeaponBtn = newButton.GetComponent<WeaponButton>();

                        WeaponBtn.TypeWeapon = WeaponsArray[i, j].TypeWeapon;
                        WeaponBtn.cImageWeapon.spriteName = WeaponsArray[i, j].SpriteName;
                        WeaponBtn.cImageWeapon.enabled = !WeaponsArray[i, j].Locked;
                        WeaponBtn.cLvl.text = WeaponsArray[i, j].CurLvl.ToString() + "/" + WeaponsArray[i, j].MaxLvlUp;
                        WeaponBtn.II = i;
                        WeaponBtn.JJ = j;


                        // Shown rows become columns, and TypeCounter only grows for rows that
                        // produced a button, so empty rows leave no gap. With cBG width 100, the
                        // second shown row sits 110 to the right; the third cell of a row sits
                        // 2*(height+0.05) higher.
                        newButton.transform.localPosition = new Vector3(
                            newButton.transform.localPosition.x + (WeaponBtn.cBG.width + 10) * TypeCounter,
                            newButton.transform.localPosition.y + (WeaponBtn.cBG.height + 0.05F) * TreeCounter,
                            newButton.transform.localPosition.z
                        );

                        UpgradeButtons.Add(newButton);

                        // Clicks arrive with the Btn object, and OnButton reads the WeaponButton
                        // from that object's parent.
                        UIEventListener.Get(WeaponBtn.Btn).onClick += OnButton;

                        if (WeaponsArray[i, j].Locked)
                        {
                            WeaponBtn.cLockImg.gameObject.SetActive(true);
                        }
                        TreeCounter++;
                    }
                }
            }
            if (TreeCounter != 0)
            {
                TypeCounter++;
            }
        }


        // After the first build the template is inactive; later clones are switched on explicitly
        // above.
        PreUpgradeButton.SetActive(false);
    }

    public void OnButton(GameObject butObj)
    {
        SelectedWeaponBtn = butObj.transform.parent.GetComponent<WeaponButton>();
        SelectedWeapon = GV.vWeapon.Weapons[SelectedWeaponBtn.II, SelectedWeaponBtn.JJ];
        uiPreview.SetActive(true);

        if (!uiPreviewUpgBtn.activeSelf)
        {
            uiPreviewUpgBtn.SetActive(true);
        }

        uiPreviewSprite.spriteName = SelectedWeapon.SpriteName;
        uiPreviewName.text = SelectedWeapon.WeaponName;
        uiPreviewComent.text = SelectedWeapon.WeaponComment;
        uiPreviewLock.SetActive(SelectedWeapon.Locked);

        // Cells with NumInTree 0 get pricier per level: at CurLvl 2 the cost is (2+1)*25*10 = 750.
        // Cells with NumInTree set cost a fixed (NumInTree+1)*250, such as 750 for NumInTree 2.
        if (SelectedWeapon.NumInTree == 0)
        {
            SelectedCost = (SelectedWeapon.CurLvl + 1) * 25 * 10;
        }
        else
        {
            SelectedCost = (SelectedWeapon.NumInTree + 1) * 25 * 10;
        }


        uiPreviewCost.text = SelectedCost.ToString();

        // Locked weapons get no upgrade button. An unaffordable cost leaves the button visible,
        // but its UIButton is disabled and the cost turns red.
        uiPreviewUpgBtn.SetActive(!SelectedWeapon.Locked);
        uiPreviewUpgBtn.GetComponent<UIButton>().enabled = true;
        uiPreviewCost.GetComponent<UIWidget>().color = Color.green;

        if (SelectedCost > GV.vWeapon.CntEyes)
        {
            uiPreviewUpgBtn.GetComponent<UIButton>().enabled = false;
            uiPreviewCost.GetComponent<UIWidget>().color = Color.red;
        }

        // At maximum level the upgrade button is hidden.
        if (SelectedWeapon.CurLvl == SelectedWeapon.MaxLvlUp && uiPreviewUpgBtn.activeSelf)
        {
            uiPreviewUpgBtn.SetActive(false);
        }

    }

    public void OnUpgradeBtn()
    {
        int i = SelectedWeaponBtn.II;
        int j = SelectedWeaponBtn.JJ;

        SelectedWeapon.CurLvl++;
        if (!SelectedWeapon.Enabled)
        {
            SelectedWeapon.Enabled = true;
        }

        // Reaching Lvl4Next unlocks the next cell in the same row; the bound keeps j+1 inside the
        // 10 columns. With Lvl4Next 1, the first upgrade of [0,0] unlocks [0,1].
        if (SelectedWeapon.CurLvl >= SelectedWeapon.Lvl4Next)
        {
            if (SelectedWeaponBtn.JJ + 1 < 10)
            {
                GV.vWeapon.Weapons[i, j + 1].Locked = false;
            }
        }

        GV.vWeapon.CntEyes -= SelectedCost;
        GV.vWeapon.CntEyesSpent += SelectedCost;

        GV.Save();
        
        // Rebuilding destroys the selected button's object, so the new button with the same
        // indices is found again. OnButton then reshows the preview that InitButtons hid.
        InitButtons();

        foreach (GameObject go in UpgradeButtons)
        {
            if (go.GetComponent<WeaponButton>().II == i && go.GetComponent<WeaponButton>().JJ == j)
            {
                SelectedWeaponBtn = go.GetComponent<WeaponButton>();
            }
        }

        OnButton(SelectedWeaponBtn.Btn);

    }

}
