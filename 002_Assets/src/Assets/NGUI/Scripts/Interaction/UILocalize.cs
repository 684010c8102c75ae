using UnityEngine;

/// <summary>
/// This script can be used to localize the UIWidget on this object using the Localization.Get function.
/// </summary>

[RequireComponent(typeof(UIWidget))]
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Localize")]
public class UILocalize : MonoBehaviour
{
	/// <summary>
	/// Localization key.
	/// </summary>

	public string key;

	/// <summary>
	/// Write-only setter. A null or empty value leaves the widget unchanged.
	/// </summary>
	public string value { set
		{
			if (!string.IsNullOrEmpty(value))
			{
				UIWidget w = GetComponent<UIWidget>();
				UILabel lbl = w as UILabel;
				UISprite sp = w as UISprite;

				// If this is a label used by input, we should localize its default value instead
				if (lbl != null)
				{
					UIInput input = NGUITools.FindInParents<UIInput>(lbl.gameObject);

					// A label owned by a UIInput gets its default text localized instead of its
					// text.
					if (input != null && input.label == lbl)
					{
						input.defaultText = value;
					}
					else
					{
						lbl.text = value;
					}
				}
				else if (sp != null)
				{
					UIButton btn = NGUITools.FindInParents<UIButton>(sp.gameObject);
					
					// A button tweening this sprite also gets the localized sprite as its normal
					// state.
					if (btn != null && btn.tweenTarget == sp.gameObject)
					{
						btn.normalSprite = value;
					}
	
					sp.spriteName = value;
					sp.MakePixelPerfect();
				}
			}
		}
	}

	bool mStarted = false;

	/// <summary>
	/// Before Start has run, localization is left to Start.
	/// </summary>
	void OnEnable ()
	{
		if(mStarted == true)
			OnLocalize();
	}

	void Start ()
	{ 
		mStarted = true;
			OnLocalize();
	}

	void OnLocalize ()
	{
		if (string.IsNullOrEmpty(key))
		{
			UILabel lbl = GetComponent<UILabel>();
			// An empty key falls back to the label's text and keeps it, so later calls reuse that
			// key.
			if (lbl != null) key = lbl.text;

		}

		if (!string.IsNullOrEmpty(key)) value = Localization.Get(key);
	}
}
