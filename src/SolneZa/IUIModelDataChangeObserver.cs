namespace SolneZa
{
    /// <summary>
    /// Told by a UIBaseModel when data it is interested in changes: GetInterestedPropID gives the
    /// property bits it wants, OnDataChanged gets the changed bits and their data.
    /// </summary>
    public interface IUIModelDataChangeObserver
    {
        uint GetInterestedPropID(UIBaseModel model);

        void OnDataChanged(UIBaseModel model, uint propID, params object[] param);
    }
}
