/*
 * Checks the unsigned URL that SpeechRecognitionSignService.signWsUrl builds from an AsrConfig and
 * a SpeechRecognitionRequest, and how the AsrConfig constructor handles blank or non-positive
 * inputs. The expected URL lists every parameter sorted by name, with the app id as the last path
 * segment. timestamp, expired, nonce and voiceId change from run to run, so they are read back
 * from the request.
 */
using DazzleUI2.Demo.tencent.service;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Tencent path's URL before signing (SpeechRecognitionSignService with TMap and SignHelper) and its AsrConfig.
    /// </summary>
    public class TencentSignTests
    {
        [Fact]
        public void SignWsUrl_ListsEveryParameterSortedWithoutNulls()
        {
            AsrConfig config = new AsrConfig(1250000001, "AKIDtest", "secretKey");
            SpeechRecognitionRequest request = new SpeechRecognitionRequest("16k_zh");
            // as HttpUtilTencent.HttpPost sets them before signing the last chunk
            request.seq = 3;
            request.end = 1;

            string url = new SpeechRecognitionSignService().signWsUrl(config, request);

            // hotword_id is null, so it is left out
            Assert.Equal("http://asr.cloud.tencent.com/asr/v1/1250000001?convert_num_mode=0&end=1&engine_model_type=16k_zh"
                + "&expired=" + request.expired + "&filter_dirty=0&filter_modal=0&filter_punc=0&needvad=1&nonce=" + request.nonce
                + "&projectid=0&res_type=0&result_text_format=0&secretid=AKIDtest&seq=3&source=0&sub_service_type=1&timeout=200"
                + "&timestamp=" + request.timestamp + "&vad_silence_time=1120&voice_format=1&voice_id=" + request.voiceId + "&word_info=0", url);
            // expired is exactly one day (86400 seconds) after timestamp.
            Assert.Equal(request.timestamp + 86400, request.expired);
            Assert.Equal(16, request.voiceId.Length);
        }

        [Theory]
        [InlineData("0", "", "secretKey", "secretKey")]
        [InlineData("-7", "  ", "", "YOUR_SECRET_KEY")]
        public void AsrConfig_KeepsDefaultsForBlankSecretsAndNonPositiveAppId(string appId, string secretId, string secretKey, string expectedKey)
        {
            // InlineData passes strings, so the app id is parsed here.
            AsrConfig config = new AsrConfig(int.Parse(appId), secretId, secretKey);

            // Both 0 and -7 leave AppId at 0.
            Assert.Equal(0, config.AppId);
            Assert.Equal("YOUR_SECRET_ID", config.secretId);
            Assert.Equal(expectedKey, config.secretKey);
            string url = new SpeechRecognitionSignService().signWsUrl(config, new SpeechRecognitionRequest());
            // With a default request, the path segment is the AppId of 0.
            Assert.StartsWith("http://asr.cloud.tencent.com/asr/v1/0?", url);
            Assert.Contains("&secretid=YOUR_SECRET_ID&", url);
        }
    }
}
