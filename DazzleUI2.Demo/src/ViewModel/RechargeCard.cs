/*
 * Carries one recharge card as four settable string properties; it holds the values only and has
 * no logic.
 */
namespace DazzleUI2.Demo.ViewModel
{
    /// <summary>
    /// 后台下发的充值卡：id 是明文，三个密钥用 AESUtil.AesDecrypt 解密
    /// </summary>
    public class RechargeCard
    {
        public string id { get; set; }
        public string appId { get; set; }
        public string secretKey { get; set; }
        public string appKey { get; set; }
    }
}
