namespace SelbeVexModel
{
    /// <summary>
    /// 实时转写的状态。
    /// </summary>
    public enum Status
    {
        Stopped, Running
    }
}
