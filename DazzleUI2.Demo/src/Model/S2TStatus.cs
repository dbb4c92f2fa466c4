namespace DazzleUI2.Demo.Model
{
    /// <summary>
    /// A page's state; stored as its int value.
    /// </summary>
    public enum S2TStatus
    {
        Init, ChangeFile, LoadingFile, Loaded, S2Ting, S2Ted
    }
}
