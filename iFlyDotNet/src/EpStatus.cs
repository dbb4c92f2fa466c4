namespace iFlyDotNet
{
    /// <summary>
    /// 语音端点状态: the engine's endpoint codes; ISR_EP_NULL is the wrapper's "not started".
    /// </summary>
    public enum EpStatus
    {
        ISR_EP_NULL = -1,
        ISR_EP_LOOKING_FOR_SPEECH = 0,
        ISR_EP_IN_SPEECH = 1,
        ISR_EP_AFTER_SPEECH = 3,
        ISR_EP_TIMEOUT = 4
    }
}
