/*
 * Per-button data that LevelController fills: level number, lock overlay, number sprite, stars.
 */
using UnityEngine;




public class lvlctl : MonoBehaviour
{
    public int lvl;
    public UISprite LvlCloser;
    public UISprite sLvlNum;
    public UIToggle[] Stars;
}
