/*
 * Builds the query URL for an HTTP recognition call from an AsrConfig and a request.
 * getRequestParamMap collects the standard parameters into a sorted TMap. getWsParams merges
 * ExtendsParam into it and copies it into a string-keyed dictionary. signWsUrl then has
 * SignHelper.createUrl turn that dictionary into a query string.
 */
using DazzleUI2.Demo.tencent.help;
using DazzleUI2.Demo.tencent.model;
using System.Collections.Generic;

namespace DazzleUI2.Demo.tencent.service
{
    class SpeechRecognitionSignService
    {
        public string signWsUrl(AsrConfig asrConfig, AsrRequest request)
        {
            string requestParam = SignHelper.createUrl(this.getWsParams(asrConfig, request));
            // The result is httpUrl, then AppId as decimal digits, then the query string, with no
            // separator added here.
            return  asrConfig.httpUrl + asrConfig.AppId + requestParam ;
        }
        private IDictionary<string, object> getWsParams(AsrConfig asrConfig, AsrRequest request)
        {
            TMap<string, object> map = this.getRequestParamMap(asrConfig, request);
            if (request.ExtendsParam != null)
            {
                foreach (var item in request.ExtendsParam)
                {
                    // put drops null values, and a key already present throws ArgumentException
                    // from SortedDictionary.Add.
                    map.put(item.Key, item.Value);
                }
            }
            IDictionary<string, object> param = new Dictionary<string, object>();
            foreach (var item in map)
            {
                // Keys are turned back into strings; the sorted map's entries are visited in key
                // order.
                param.Add(item.Key.ToString(), item.Value);
            }
            return param;
        }
        private TMap<string, object> getRequestParamMap(AsrConfig asrConfig, AsrRequest request)
        {
            TMap<string, object> map = new TMap<string, object>();
            map.put("secretid", asrConfig.secretId);
            map.put("projectid", request.projectId); 
            map.put("sub_service_type", request.subServiceType);
            map.put("engine_model_type", request.engineModelType);
            map.put("res_type", request.resType);
            map.put("result_text_format", request.resultTextFormat);
            // voiceId and hotWordId are strings and are left out when null; every int field is
            // always sent, 0 included.
            map.put("voice_id", request.voiceId);
            
            map.put("timeout", request.timeout);
            map.put("source", request.source);
            map.put("voice_format", request.voiceFormat);
            map.put("timestamp", request.timestamp);
            map.put("expired", request.expired);
            map.put("nonce", request.nonce);
            map.put("needvad", request.needVad);
            map.put("hotword_id", request.hotWordId);
            map.put("filter_dirty", request.filterDirty);
            map.put("filter_modal", request.filterModal);
            map.put("filter_punc", request.filterPunc);
            map.put("convert_num_mode", request.convertNumMode);
            map.put("word_info", request.wordInfo);
            map.put("vad_silence_time", request.vadSilenceTime);
            map.put("seq", request.seq);
            map.put("end", request.end);
            return map;
        }
    }
}
