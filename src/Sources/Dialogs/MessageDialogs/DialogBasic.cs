/*
 * Base for popup dialogs that grow from scale 0 to 1 in SHOWHIDE_TIME and shrink back, tracked by
 * the STATE_ values. Show starts the growth, and at full size SetShowed raises OnDialogOpened.
 * Hide only acts while showing or showed, and at scale 0 the dialog is closed through
 * DialogCamera, or destroyed if there is none.
 */
using UnityEngine;

public class DialogBasic : MonoBehaviour
{
	public const int STATE_HIDED = 0;
	public const int STATE_SHOWING = 1;
	public const int STATE_SHOWED = 2;
	public const int STATE_HIDING = 3;

	private const float SHOWHIDE_TIME = 0.25f;

	public delegate void OnDialogOpenedDgt();
	public event OnDialogOpenedDgt OnDialogOpened;

	public GameObject dialog;

	[HideInInspector]
	public DialogCamera dialogCamera;
	[HideInInspector]
	public int state = STATE_HIDED;

	private float scale;

	public virtual void Start()
	{
		dialogCamera = DialogCamera.Instance;
		// Start only shrinks a dialog that is still hidden. A dialog already opened by Show before
		// its first frame keeps growing.
		if (state == STATE_HIDED)
		{
			SetScale(0f);
		}
	}

	public virtual void Update()
	{
		if (state == STATE_SHOWING)
		{
			// Each second adds 1/SHOWHIDE_TIME = 4 to the scale, so at 60 fps a full open takes
			// about 15 frames.
			SetScale(Mathf.Clamp(scale + Time.deltaTime / SHOWHIDE_TIME, 0f, 1f));
			if (scale >= 1f)
			{
				SetShowed();
			}
		}
		else if (state == STATE_HIDING)
		{
			SetScale(Mathf.Max(0f, scale - Time.deltaTime / SHOWHIDE_TIME));
			if (scale <= 0f)
			{
				state = STATE_HIDED;
				if (dialogCamera != null)
				{
					dialogCamera.CloseDialog(gameObject);
				}
				else
				{
					Destroy(gameObject);
				}
			}
		}
	}

	public virtual void Show()
	{
		gameObject.SetActive(true);
		SetScale(0f);
		state = STATE_SHOWING;
	}

	public virtual void SetShowed()
	{
		SetScale(1f);
		state = STATE_SHOWED;
		if (OnDialogOpened != null)
		{
			OnDialogOpened();
		}
	}

	public void Hide()
	{
		if (state == STATE_SHOWING || state == STATE_SHOWED)
		{
			state = STATE_HIDING;
		}
	}

	private void SetScale(float value)
	{
		scale = value;
		// Only x and y scale; z stays 1.
		dialog.transform.localScale = new Vector3(value, value, 1f);
	}
}
