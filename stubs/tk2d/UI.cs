// Stand-in for 2D Toolkit (tk2d): UI (tk2dUIItem, tk2dUITouch, tk2dUIManager, tk2dUIMask, tk2dUIProgressBar, tk2dUIScrollableArea, tk2dUITextInput).
using System;
using System.Collections.Generic;
using UnityEngine;

public struct tk2dUITouch
{
	public int fingerId;
	public Vector2 position;
}

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnDown, OnUp, OnClick;
	public event Action<tk2dUIItem> OnDownUIItem, OnUpUIItem, OnClickUIItem;
	public tk2dUITouch Touch;

	// The host's touch: a press and release on this item (finger 0 at the mouse position); a disabled collider takes no touch.
	public void SimulateClick()
	{
		tk2dUIManager m = tk2dUIManager.Instance;
		if (!enabled || !gameObject.activeInHierarchy || m != null && !m.InputEnabled || collider != null && !collider.enabled)
			return;
		Vector3 p = Input.mousePosition;
		Touch = new tk2dUITouch { fingerId = 0, position = new Vector2(p.x, p.y) };
		if (m != null)
			m.PressedUIItems[0] = m.PressedUIItem = this;
		if (OnDown != null)
			OnDown();
		if (OnDownUIItem != null)
			OnDownUIItem(this);
		if (m != null)
			m.AnyPress();
		if (OnUp != null)
			OnUp();
		if (OnUpUIItem != null)
			OnUpUIItem(this);
		if (OnClick != null)
			OnClick();
		if (OnClickUIItem != null)
			OnClickUIItem(this);
		if (m != null)
			m.PressedUIItems[0] = m.PressedUIItem = null;
	}
}

public class tk2dUIManager : MonoBehaviour
{
	public static tk2dUIManager Instance;
	public static List<tk2dUICamera> allCameras = new List<tk2dUICamera>();

	public event Action OnAnyPress;
	public event Action<float> OnScrollWheelChange;
	public bool InputEnabled = true;
	public tk2dUIItem PressedUIItem;
	public tk2dUIItem[] PressedUIItems = new tk2dUIItem[1];

	// Kept past its level's end, as the engine lets the level's objects reach it while they are destroyed.
	void Awake()
	{
		Instance = this;
	}

	internal void AnyPress()
	{
		if (OnAnyPress != null)
			OnAnyPress();
	}
}

public class tk2dUIMask : MonoBehaviour
{
	public event Action OnMaskBuild;
	public Vector2 size;
	public float depth;
	public tk2dBaseSprite.Anchor anchor;
	public bool createBoxCollider;

	public void Build()
	{
		if (OnMaskBuild != null)
			OnMaskBuild();
	}
}

public class tk2dUIProgressBar : MonoBehaviour
{
	public tk2dSlicedSprite slicedSpriteBar;
	float value;
	float fullWidth = -1f;

	// 0..1; the bar's width is that share of its full width (its width when first used).
	public float Value
	{
		get { return value; }
		set
		{
			this.value = Math.Clamp(value, 0f, 1f);
			if (slicedSpriteBar == null)
				return;
			if (fullWidth < 0f)
				fullWidth = slicedSpriteBar.dimensions.x;
			slicedSpriteBar.dimensions = new Vector2(fullWidth * this.value, slicedSpriteBar.dimensions.y);
		}
	}

	// Takes the bar's current width as its full width.
	public void RecalculateDimensions()
	{
		fullWidth = -1f;
		Value = value;
	}
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	public GameObject contentContainer;
	public float ContentLength;
	float value;

	public float Value
	{
		get { return value; }
		set { this.value = Math.Clamp(value, 0f, 1f); }
	}

	// Height spanned by the content's sprites and texts (each centred on its position).
	public float MeasureContentLength()
	{
		float top = float.MinValue, bottom = float.MaxValue, y0 = contentContainer.transform.position.y;
		foreach (tk2dBaseSprite s in contentContainer.GetComponentsInChildren<tk2dBaseSprite>())
			Span(s.transform.position.y - y0, s.GetBounds().size.y, ref top, ref bottom);
		foreach (tk2dTextMesh t in contentContainer.GetComponentsInChildren<tk2dTextMesh>())
			Span(t.transform.position.y - y0, t.GetEstimatedMeshBoundsForString(t.text).size.y, ref top, ref bottom);
		return top < bottom ? 0f : top - bottom;
	}

	static void Span(float y, float h, ref float top, ref float bottom)
	{
		top = Math.Max(top, y + h / 2f);
		bottom = Math.Min(bottom, y - h / 2f);
	}
}

public class tk2dUITextInput : MonoBehaviour
{
	public tk2dTextMesh inputLabel, emptyDisplayLabel;
	public int maxCharacterLength;
	public bool IsFocus;
	string text = "", emptyText = "";

	public string Text
	{
		get { return text; }
		set
		{
			text = maxCharacterLength > 0 && value.Length > maxCharacterLength ? value.Substring(0, maxCharacterLength) : value;
			Refresh();
		}
	}

	public string emptyDisplayText
	{
		get { return emptyText; }
		set
		{
			emptyText = value;
			Refresh();
		}
	}

	public void SetFocus()
	{
		IsFocus = true;
	}

	// The input label shows the text; the empty label shows emptyDisplayText, only while the text is empty.
	void Refresh()
	{
		if (inputLabel != null)
			inputLabel.text = text;
		if (emptyDisplayLabel != null)
		{
			emptyDisplayLabel.text = emptyText;
			emptyDisplayLabel.gameObject.SetActive(text.Length == 0);
		}
	}
}
