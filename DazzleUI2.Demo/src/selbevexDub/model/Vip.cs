/*
 * A plain model filled from a server reply; it holds two strings and has no logic.
 */
namespace selbevexDub.model
{
    /// <summary>
    /// /isRightVerificationCode 的应答：手机验证通过后的注册码和版本
    /// </summary>
    public class Vip
    {
        public string registerCode { get; set; }
        public string version { get; set; }
    }
}
