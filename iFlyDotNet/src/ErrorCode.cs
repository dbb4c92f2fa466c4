namespace iFlyDotNet
{
    /// <summary>
    /// 错误代码: the engine's return codes.
    /// </summary>
    public enum ErrorCode
    {
        MSP_SUCCESS = 0,
        MSP_ERROR_GENERAL = 10100,
        MSP_ERROR_INVALID_PARA = 10106,
        MSP_ERROR_INVALID_HANDLE = 10108,
        MSP_ERROR_NOT_INIT = 10111
    }
}
