namespace iFlyDotNet
{
    /// <summary>
    /// 识别状态: the engine's recognition codes; ISR_REC_NULL is the wrapper's "not started".
    /// </summary>
    public enum RecogStatus
    {
        ISR_REC_NULL = -1,
        ISR_REC_STATUS_SUCCESS = 0,
        ISR_REC_STATUS_SPEECH_COMPLETE = 5
    }
}
