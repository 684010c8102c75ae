// Stand-in for NGUI's UIInput: an edit field. Its text is "typed" by setting value (onChange runs);
// Submit() runs onSubmit as the Enter key would.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    /// <summary>
    /// The input whose onChange or onSubmit is running.
    /// </summary>
    public static UIInput current;

    /// <summary>
    /// The label showing the text (or the default text when empty).
    /// </summary>
    public UILabel label;

    public int characterLimit = 0;
    public bool selectAllTextOnFocus = true;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected string mValue = "";
    [SerializeField] protected string mDefaultText = "";
    [System.NonSerialized] bool mDoInit = true;

    public string defaultText
    {
        get
        {
            if (mDoInit) Init();
            return mDefaultText;
        }
        set
        {
            if (mDoInit) Init();
            mDefaultText = value;
            UpdateLabel();
        }
    }

    public string value
    {
        get { return mValue; }
        set
        {
            if (value == null) value = "";
            if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
            if (mDoInit) Init();
            if (mValue == value) return;
            mValue = value;
            UpdateLabel();
            ExecuteEvents(onChange);
        }
    }

    /// <summary>
    /// The field's label (a new child when none is set): its first text is the default text.
    /// </summary>
    void Awake()
    {
        if (label == null)
        {
            label = NGUITools.AddWidget<UILabel>(gameObject);
            label.name = "Label";
        }
    }

    void Init()
    {
        if (label == null) return;
        mDoInit = false;
        if (string.IsNullOrEmpty(mDefaultText)) mDefaultText = label.text;
    }

    void Start()
    {
        if (mDoInit) Init();
        UpdateLabel();
    }

    /// <summary>
    /// Finish the input as the Enter key does: run onSubmit.
    /// </summary>
    public void Submit()
    {
        ExecuteEvents(onSubmit);
    }

    void ExecuteEvents(List<EventDelegate> list)
    {
        if (current != null) return;
        current = this;
        try
        {
            EventDelegate.Execute(list);
        }
        finally
        {
            current = null;
        }
    }

    public void UpdateLabel()
    {
        if (label == null) return;
        label.text = string.IsNullOrEmpty(mValue) ? defaultText : mValue;
    }
}
