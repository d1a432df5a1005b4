namespace SolneZa
{
    /// <summary>
    /// Layer a dialog is drawn on: Normal dialogs from depth 100, Topmost ones from depth 1000.
    /// </summary>
    public enum EUIDialogOverlayType
    {
        Normal = 0,
        Topmost = 1,
    }

    /// <summary>
    /// The button a dialog was closed with.
    /// </summary>
    public enum EUIDialogResult
    {
        UIDialogResult_OK,
        UIDialogResult_CANCEL,
        UIDialogResult_YES,
        UIDialogResult_NO,
    }

    public delegate void UIDialogCallback(EUIDialogResult InResult);
}
