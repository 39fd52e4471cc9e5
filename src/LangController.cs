using UnityEngine;

/// <summary>
/// Language controller.
/// </summary>
public class LangController : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		// GV.LG stays unset until this object's Start has run.
		GV.LG = this;
	}

	public string GetInLang(string cSrc, tLangType cNeedLang = tLangType.english)
	{
		string res = cSrc;

		if(GV.vWeapon.CurrLang != tLangType.english)
		{
			res = cSrc;
		}

		return res;
	}
}
