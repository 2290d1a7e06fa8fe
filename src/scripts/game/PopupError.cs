/*
 * Shows a message popup whose icon and text colour depend on a feedback type, defaulting to Error,
 * and closes on any touch or left mouse press.
 */
using TaldaRio;
using UnityEngine;

public class PopupError : Popup
{
    /// <summary>
    /// Each value indexes FeebackIconName and FeebackLabelColor, so their order must match.
    /// </summary>
    public enum FeedbackType
    {
        Error,
        Ok,
        Neutral
    }

    private tk2dTextMesh labelText;
    private tk2dSprite iconError;


    protected readonly string[] FeebackIconName = { "cross", "visto", "info-checked" };
    protected readonly Color[] FeebackLabelColor = { new Color(0.98f, 0.05f, 0.033f), new Color(0.455f, 0.70f, 0.000f), new Color(0.42f, 0.71f, 0.855f) };
    protected override void OnAwake()
    {
        base.OnAwake();
        // The label and icon are cached before SetFeedback, which uses them.
        InitLabels();

        SetFeedback(FeedbackType.Error);
    }

    protected virtual void InitLabels()
    {
        labelText = GetChildLabel("LabelText");
        iconError = GetChildSprite("IconError");
    }

    public virtual void SetText(string text)
    {
        labelText.text = text;
    }

    public virtual void SetFeedback(FeedbackType type)
    {
        iconError.SetSprite(FeebackIconName[(int)type]);
        labelText.color = FeebackLabelColor[(int)type];
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // Any touch in progress or a left click anywhere closes the popup.
        if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
        {
            Close();
        }
    }
}
