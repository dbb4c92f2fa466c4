/*
 * Its constructor runs after AsrRequest's and takes a fresh timestamp, expiry and nonce. It also
 * sets a voice id of the first 16 hex digits of a new GUID and the chosen engine model.
 */
using System;

namespace DazzleUI2.Demo.tencent.service
{
    class SpeechRecognitionRequest: AsrRequest
    {
        public SpeechRecognitionRequest(string engineModelType = "16k_zh")
        {
            needVad = 1;
            this.timestamp = Convert.ToInt32(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds);
            this.expired = this.timestamp + 24 * 60 * 60;
            Random random = new Random();
            nonce = random.Next(1000, 99999);
            voiceId = Guid.NewGuid().ToString("N").Substring(0, 16);
            this.engineModelType = engineModelType;
        }

    }
}
