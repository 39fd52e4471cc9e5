/*
 * Serializable settings and progress for one weapon. UIManager and TurretControl read its cost,
 * damage, sprite and flags from GV.LevelWeapons by tWeapons index.
 */
using UnityEngine;
using System;

[Serializable]
public class WeaponSerializer
{
	public  int CurLvl;
	public int  DmgBase;
	public int  DmgPerLvl;
	public int 	DmgFreeze;
	public int  BaseCostMP;
	public int  LvlCostMP;
	public bool  Enabled;
	public tWeapons	TypeWeapon;
	public string SpriteName;
	public bool  Visible;
	public bool AutoUse;
	public int NumInTree;
	public float ReloadCooldown;
	public string WeaponName;
	public string WeaponComment;
	public	int	MaxLvlUp = 1;
	public	int	Lvl4Next = 1;
	public	bool ShowButton = true;
	public bool Locked = true;
}
