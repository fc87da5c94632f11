// Stand-in for the NGUI widget kit: the widgets, tweens and NGUITools.AddChild that the game's scripts
// call, written from those callers. Widgets keep what is set on them; the player prints them.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public int depth;
	public float alpha = 1f;
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UISprite : UIWidget
{
	public string spriteName = string.Empty;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

// Its alpha applies to every widget under it.
public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
}

public class UISlider : MonoBehaviour
{
	float current;

	public float value
	{
		get { return current; }
		set { current = System.Math.Clamp(value, 0f, 1f); }
	}
}

// What can be dragged; the engine calls OnDragDropRelease when a drag ends over surface.
public class UIDragDropItem : MonoBehaviour
{
	protected virtual void OnDragDropRelease(GameObject surface) { }
}

public class UIInput : MonoBehaviour
{
	public string value = string.Empty;
}

public class UIToggle : MonoBehaviour
{
	public bool value;
}

public class UIButton : MonoBehaviour
{
	public bool isEnabled = true;
}

// Moves from its start to its end over duration seconds of game time while enabled.
public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, PingPong }

	public Style style = Style.Once;
	public float duration = 1f;
	float elapsed;

	public void ResetToBeginning()
	{
		elapsed = 0f;
		Apply(0f);
	}

	public void PlayForward() { enabled = true; }

	void Update()
	{
		elapsed += Time.deltaTime;
		float factor = elapsed / duration;
		if (style == Style.Once && factor >= 1f)
		{
			Apply(1f);
			enabled = false;
			return;
		}
		factor %= 2f;
		Apply(factor > 1f ? 2f - factor : factor);
	}

	protected abstract void Apply(float factor);
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	protected override void Apply(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	protected override void Apply(float factor) { GetComponent<UIWidget>().alpha = from + (to - from) * factor; }
}

public static class NGUITools
{
	// Instantiates the prefab under parent, at local position zero and scale one.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		return go;
	}
}
