/*
 * Shared game enums. Several values are used as numbers: tGameType multiplies gift cooldown and
 * boss HP, tBulletType scales bullet damage, and tWeapons indexes the weapon settings and buttons.
 */
using UnityEngine;

public enum tBulletType {
	none = 0,
	bullet = 1,
	splash = 2,
}

public enum tGameType {
	/// <summary>
	/// Multipliers: easy 1, medium 3, hard 6.
	/// </summary>
	easy = 1,
	medium = 3,
	hard = 6,
	nigthmare = 10,
}

public enum tGifts {
	none = 0,
	heart = 1,
	eyes = 2,
	aim = 3,
	energy = 4,
	shield = 5,
	bulletspeed = 6,
}

public enum tLangType {
	english = 0,
	russian = 1,
}

public enum tStatus {
	none = 0,
	init = 1,
	start = 2,
	run = 3,
	boss = 4,
	pause = 5,
	win = 6,
	loose = 7,
	end = 8,
	midboss = 9,
}

public enum tWeapons {
	shoot = 0,
	freeze = 1,
	rocket = 2,
	mines = 3,
	ebabax = 4,
	energy = 5,
	rotate = 6,
	reload = 7,
	slash = 8,
	shoot2 = 9,
	shoot3 = 10,
	laser = 11,
	plazma = 12,
	poition = 13,
}
