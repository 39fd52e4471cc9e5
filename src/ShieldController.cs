/*
 * Caches its own GameObject and Transform on Awake; Update does nothing.
 */
using UnityEngine;




public class ShieldController : MonoBehaviour
{

    GameObject go;
    Transform tr;
    void Awake()
    {
        go = gameObject;
        tr = transform;
    }


    void Update()
    {

    }


}
