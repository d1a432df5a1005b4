namespace SolneZa
{
    /// <summary>
    /// Categories of BSLog messages. BSLog keeps one suppression flag per value up to ELT_MAX, so
    /// ELT_MAX stays last.
    /// </summary>
    public enum ELogType
    {
        ELT_Log = 0,
        ELT_Warning,
        ELT_Error,
        ELT_PublishLog,
        ELT_InternalLog,
        ELT_UI,
        ELT_AI,
        ELT_LoadAsset,
        ELT_Weapon,
        ELT_Move,
        ELT_MAX,
    }
}
