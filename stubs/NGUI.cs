// Stand-in for the NGUI toolkit: the widgets, bars, toggles and buttons that the game's scripts
// read and write, and UICamera's delivery of clicks and taps. Nothing is drawn.
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public int width = 100;
	public int height = 40;
	public Color color = Color.white;
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName;
	public float fillAmount = 1;
}

public class UIToggle : MonoBehaviour
{
	public bool value;
}

public class UIProgressBar : MonoBehaviour
{
	public float value;
}

public class UIScrollBar : UIProgressBar { }

public class UIButton : MonoBehaviour { }

public class UIRoot : MonoBehaviour
{
	public int manualHeight;
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public VoidDelegate onClick;

	public static UIEventListener Get(GameObject go) =>
		go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>();
}

/// <summary>Sits beside the camera that draws the UI; taps on its view reach the UI's colliders.</summary>
public class UICamera : MonoBehaviour
{
	public static GameObject hoveredObject;

	/// <summary>A click reaches onClick only where the object is active and its collider and UIButton, where it has them, are enabled.</summary>
	public static bool Click(GameObject go)
	{
		if (!go.activeInHierarchy) return false;
		var collider = go.GetComponent<Collider>();
		var button = go.GetComponent<UIButton>();
		if ((collider != null && !collider.enabled) || (button != null && !button.enabled)) return false;
		go.GetComponent<UIEventListener>()?.onClick?.Invoke(go);
		return true;
	}

	/// <summary>The UI object under a screen point, if any: hovered, and clicked; a bar takes its value from where it is hit.</summary>
	public static GameObject Tap(Vector3 screen)
	{
		foreach (var cam in Player.Objects.Select(o => o.GetComponent<UICamera>()).Where(c => c != null && c.enabled).ToList())
		{
			if (!Physics.Raycast(cam.GetComponent<Camera>().ScreenPointToRay(screen), out RaycastHit hit)) continue;
			var go = hit.collider.gameObject;
			var bar = go.GetComponent<UIProgressBar>();
			var box = hit.collider as BoxCollider;
			if (bar != null && box != null)
			{
				float half = box.size.x * go.transform.lossyScale.x / 2;
				bar.value = Mathf.Clamp01((hit.point.x - (go.transform.position.x - half)) / (2 * half));
			}
			hoveredObject = go;
			Click(go);
			return go;
		}
		return null;
	}
}
