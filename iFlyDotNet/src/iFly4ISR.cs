/*
 * Wraps a native speech-recognition library so that live microphone audio or an audio file becomes
 * text delivered through events. The constructor sets up a 16 kHz, 16-bit mono NAudio capture
 * device and initializes the engine. iatStart then opens a session, subscribes wis_DataAvailable
 * to push each captured buffer to the engine, and starts the StateCheck thread. StateCheck watches
 * the endpoint status those writes update; once speech ends it drains results into DataArrived and
 * opens a new session, so sess_id, Ep_status and Rec_status are shared between the capture
 * callback and that thread. iatStop or StopRecoding end live recognition, and Audio2Txt runs the
 * same write-then-poll cycle over a file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices; //使用InteropServices命名空间,这是实现Dll文件调用的关键
using NAudio.Wave;
using System.Threading;
using System.IO;


namespace iFlyDotNet
{
    #region ISR API导出函数 
    /// <summary>
    /// 音频状态
    /// </summary>
    public enum AudioStatus
    {
        /// <summary>
        /// Values are single-bit flags. INIT is zero, so it cannot be tested as a bit and adds
        /// nothing when OR-ed.
        /// </summary>
        ISR_AUDIO_SAMPLE_INIT = 0x00,
        ISR_AUDIO_SAMPLE_FIRST = 0x01,
        ISR_AUDIO_SAMPLE_CONTINUE = 0x02,//继续发送音频，说话中
        ISR_AUDIO_SAMPLE_LAST = 0x04,
        ISR_AUDIO_SAMPLE_SUPPRESSED = 0x08,
        ISR_AUDIO_SAMPLE_LOST = 0x10,
        ISR_AUDIO_SAMPLE_NEW_CHUNK = 0x20,
        ISR_AUDIO_SAMPLE_END_CHUNK = 0x40,

        /// <summary>
        /// OR of every member above: 0|1|2|4|8|0x10|0x20|0x40 = 0x7F, a mask covering all defined
        /// bits.
        /// </summary>
        ISR_AUDIO_SAMPLE_VALIDBITS = (ISR_AUDIO_SAMPLE_INIT |
                                        ISR_AUDIO_SAMPLE_FIRST |
                                        ISR_AUDIO_SAMPLE_CONTINUE |
                                        ISR_AUDIO_SAMPLE_LAST |
                                        ISR_AUDIO_SAMPLE_SUPPRESSED |
                                        ISR_AUDIO_SAMPLE_LOST |
                                        ISR_AUDIO_SAMPLE_NEW_CHUNK |
                                        ISR_AUDIO_SAMPLE_END_CHUNK)
    }
    #endregion
    #region TTS导出函数
    /// <summary>
    /// Speed levels run from 0 (slowest) to 4 (fastest), with 2 as the normal rate.
    /// </summary>
    public enum enuSpeed
    {
        /* 超慢速 */
        x_slow = 0,
        /* 慢速   */
        slow = 1,
        /* 中速  正常 */
        medium = 2,
        /* 快速   */
        fast = 3,
        /* 超快速 */
        x_fast = 4
    }

    /// <summary>
    /// 合成状态
    /// </summary>
    public enum SynthStatus
    {
        /// <summary>
        /// Plain sequential codes starting at 1, not bit flags like AudioStatus.
        /// </summary>
        TTS_FLAG_STILL_HAVE_DATA        = 1,    // 没有得到最后一块音频
        TTS_FLAG_DATA_END             = 2,    // 已经获取最后一块音频
        TTS_FLAG_CMD_CANCELED           = 3     // 该会话是否被用户取消，是：TTS_FLAG_CMD_CANCELED，否：成功返回其他错误码
    }

    #endregion

    /// <summary>
    /// Holds one recognizer instance: a capture device, the current session id and the engine's
    /// endpoint and recognition states, used by both the live path and the file path.
    /// </summary>
    public class iFlyISR
    {
        #region 导出函数和变量

        /// <summary>
        /// ISR导出函数
        /// </summary>
        class ASRDll
        {
            /// <summary>
            /// Every entry point binds to the same native library under a dll subfolder with the
            /// stdcall convention, and string arguments marshal with the default ANSI charset.
            /// </summary>
            [DllImport("dll\\msc4asr.dll", CallingConvention = CallingConvention.StdCall)]
            public extern static int QISRInit(string configs);

            /// <summary>
            /// Returns a native string pointer that callers convert with iFlyTTS.Ptr2Str, and
            /// reports failure through errorCode. Every caller here passes String.Empty as the
            /// grammar list.
            /// </summary>
            [DllImport("dll\\msc4asr.dll", CallingConvention = CallingConvention.StdCall)]
            public extern static IntPtr QISRSessionBegin(                 //调用成功返回session id
                   string grammarList,             //in, should always be NULL, grammar is load by QISRGrammarActivate                
                    string _params,                  //in, session parameters, persist for whole session, eg, vad_bos,vad_eos,plain_result,
                    ref int errorCode                //out, MSP_ERR_INVALID_PARA return if some parameters are invalid.
                    );

            [DllImport("dll\\msc4asr.dll", CallingConvention = CallingConvention.StdCall)]
            public extern static int QISRGrammarActivate(
                    string sessionID,                //session ID returned by QISRSessionBegin
                    string grammar,                  //parameters for client side grammar compiling
                    string type,                     //support "abnf" or "bnf"
                    int weight					   //the weight of <text> in bnf/abnf
                );

            /// <summary>
            /// epStatus and recogStatus are written back by the engine on each call. Passing the
            /// class fields by ref is how Ep_status and Rec_status advance during live capture.
            /// </summary>
            [DllImport("dll\\msc4asr.dll", CallingConvention = CallingConvention.StdCall)]
            public extern static int QISRAudioWrite(string sessionID, //[in] session id
                    IntPtr waveData,             //[in] wave data in memory,should not be null 
                   uint waveLen,                 //[in] wave length 
                   AudioStatus audioStatus,           //[in] wave status see  MSPAudioStatus
                   ref EpStatus epStatus, //[out] endpoint status see SREpStatus
                   ref RecogStatus recogStatus);     //[out] recognizer status see SRecogStatus

            /// <summary>
            /// A zero pointer with errorCode 0 means no text is ready yet. The live paths poll with
            /// waitTime 0, and Audio2Txt waits up to 1000 ms.
            /// </summary>
            [DllImport("dll\\msc4asr.dll", CallingConvention = CallingConvention.StdCall)]
            public extern static IntPtr QISRGetResult(
                string sessionID,               //session id
                ref RecogStatus rsltStatus,               //compatible with MSPRecogStatus
                int waitTime,                    //MSP_Success or suited error code
                ref int errorCode                //MSP_ERROR_TIME_OUT is time out
                );

            /// <summary>
            /// Closes the session named by sessionID; the engine itself stays initialized until
            /// QISRFini.
            /// </summary>
            [DllImport("dll\\msc4asr.dll", CallingConvention = CallingConvention.StdCall)]
            public extern static int QISRSessionEnd(string sessionID, string hints);

            [DllImport("dll\\msc4asr.dll", CallingConvention = CallingConvention.StdCall)]
            public extern static int QISRGetParam(
                    string sessionID,
                    string paramName,
                    string paramValue,
                    ref uint valueLen
                );

            /// <summary>
            /// Counterpart of QISRInit. After it runs, sessions cannot be opened until QISRInit
            /// succeeds again.
            /// </summary>
            [DllImport("dll\\msc4asr.dll", CallingConvention = CallingConvention.StdCall)]
            public extern static int QISRFini();
        }

        /// <summary>
        /// 语音消息传递事件
        /// </summary>
        public class DataArrivedEventArgs : EventArgs
        {
            /// <summary>
            /// Carries one recognition result string or one status line (for RecRunning).
            /// </summary>
            public string result;
            public DataArrivedEventArgs(string rs)
            {
                result = rs;
            }
        }

        /// <summary>
        /// 语音端点监测状态事件
        /// </summary>
        public class RecEpStatesEventArgs : EventArgs
        {
            /// <summary>
            /// True once the endpoint detector has left ISR_EP_NULL; StateCheck raises it on every
            /// pass.
            /// </summary>
            public bool result;
            public RecEpStatesEventArgs(bool rs)
            {
                result = rs;
            }
        }

        /// <summary>
        /// Matches Audio2Txt's signature so Audio2TxtAsync can run it through BeginInvoke.
        /// </summary>
        private delegate void dltSpeek(string inFile, string outfile = null);
        #endregion

        #region ISR自定义事件和委托接口
        /// <summary>
        /// 语音消息传递事件
        /// </summary>
        public event EventHandler<DataArrivedEventArgs> DataArrived;
        /// <summary>
        /// 在线语音运行时（音频数据正在发送）消息传递事件
        /// </summary>
        public event EventHandler<DataArrivedEventArgs> RecRunning;
        /// <summary>
        /// 语音端点状态事件
        /// </summary>
        public event EventHandler<RecEpStatesEventArgs> RecEpStates;
        /// <summary>
        /// ISR结束事件
        /// </summary>
        public event EventHandler ISREnd;

        #endregion

        #region ISR 公共变量和私有变量
        /// <summary>
        /// sso.xunfei.cn注册应用生成
        /// </summary>
        public string appid;
        /// <summary>
        /// 音频采样频率
        /// </summary>
        public int rate;
        /// <summary>
        /// 音频采样频率(表示成音频参数字符串)
        /// </summary>
        public string auf;


        /// <summary>
        /// Capture device created in the constructor; recording starts in iatStart and stops in
        /// iatStop or StopRecoding.
        /// </summary>
        private WaveIn wis;//Audio in 采音设备
        private AudioStatus Status = AudioStatus.ISR_AUDIO_SAMPLE_CONTINUE;//设置音频状态为继续发送状态
        /// <summary>
        /// Shared between wis_DataAvailable, which writes it through QISRAudioWrite, and the
        /// StateCheck thread, which reads it and resets it to NULL after each utterance.
        /// </summary>
        private EpStatus Ep_status = EpStatus.ISR_EP_NULL;//设置语音端点状态为空
        /// <summary>
        /// Updated by QISRAudioWrite and QISRGetResult; ISR_REC_STATUS_SPEECH_COMPLETE marks that
        /// all results for the session are out.
        /// </summary>
        private RecogStatus Rec_status = RecogStatus.ISR_REC_NULL;//设置识别状态为空 
        /// <summary>
        /// Chunk size for file reads in Audio2Txt: 20480 bytes per QISRAudioWrite.
        /// </summary>
        private const int BUFFER_NUM = 20480;//设置音频缓存大小
        /// <summary>
        /// Milliseconds QISRGetResult may block in Audio2Txt, and the polling interval of
        /// StateCheck_old.
        /// </summary>
        private const int waitTime = 1000;//等待时间定义
        /// <summary>
        /// Replaced by StateCheck with a new session after each finished utterance, and overwritten
        /// by Audio2Txt, so both paths use the same field.
        /// </summary>
        private string sess_id;
        /// <summary>
        /// acot_param is kept because StateCheck calls QISRInit with it again when it resets the
        /// engine.
        /// </summary>
        private string sess_param, acot_param;

        private WaveFormat pcmconfig;
        /// <summary>
        /// Set from the capture buffer length; read as the per-write length by StateCheck_old.
        /// </summary>
        private uint bytelength;//缓存加载的音频大小

        /// <summary>
        /// Guards iatStart and iatStop so a second start or stop is ignored; StopRecoding clears it
        /// too.
        /// </summary>
        public  bool voice_flag = false;//录音使用的标开关 
        #endregion
        /// <summary>
        /// 离线语音构造
        /// </summary>
        /// <param name="login_params">Json格式的应用参数</param>
        /// <param name="session_params">Json格式的会话参数</param>
        /// <param name="index">录音设备索引，可在程序调试获取 </param>
        public iFlyISR(string login_params, string session_params, int index)
        {
            this.acot_param = login_params;
            this.sess_param = session_params;

            // The capture format is fixed here regardless of the session parameters.
            int samplerate = 16000;
            int bits = 16;
            int channle = 1;

            pcmconfig = new WaveFormat(samplerate, bits, channle);//设置音频参数

            //设备列表
            for (int i = 0; i < WaveIn.DeviceCount; i++)
            {
                // Only lists the devices on the console so a caller can choose the index argument;
                // the list does not affect which device is used.
                WaveInCapabilities capabilities = WaveIn.GetCapabilities(i);
                Console.WriteLine("Device {0}: {1}, {2} channels", i, capabilities.ProductName, capabilities.Channels);
            }
            wis = new WaveIn();
            // The index is passed straight to NAudio without a range check.
            wis.DeviceNumber = index;
  
            wis.WaveFormat = pcmconfig;
            // With this setting DataAvailable fires about twice per second.
            wis.BufferMilliseconds = 500;
            // Bytes in one 500 ms capture buffer at 16 kHz, 16-bit mono: 16000 * 2 * 0.5 = 16000.
            bytelength = (uint)(samplerate * (bits / 8) * (wis.BufferMilliseconds / 1000.0f)); //计算得到音频数量

            // Initializes the engine once per instance; a failure aborts construction with the
            // ErrorCode name.
            int ret = ASRDll.QISRInit(acot_param);
            if (ret != 0)
                throw new Exception("QISP初始化失败，错误代码:" + ((ErrorCode)ret).ToString("G"));

        }
        /// <summary>
        /// Aborts the StateCheck thread if it is still running when the instance is collected.
        /// </summary>
        ~iFlyISR()
        {
            if (satecheck != null && satecheck.IsAlive)
            {
                satecheck.Abort();
            }
        }


        /// <summary>
        /// Its count is only reported in StateCheck's RecRunning status line and read by
        /// StateCheck_old.
        /// </summary>
        private List<IntPtr> audiolist   = new List<IntPtr>();
        private bool getresult_timeout = false;
        /// <summary>
        /// Set true while StateCheck drains results for a finished utterance and set false
        /// afterward.
        /// </summary>
        private bool rsl_getting = false;
        /// <summary>
        /// Background polling thread created by iatStart and aborted by iatStop, StopRecoding or
        /// the finalizer.
        /// </summary>
        private Thread satecheck = null;

        /// <summary>
        /// 设置开始离线语音
        /// </summary>
        public void iatStart()
        {
            // Acts only when live recognition is not already running.
            if (voice_flag == false)
            {
                Console.WriteLine("iatstart...");
                // The handler is attached before recording starts so no captured buffer is missed;
                // sess_id is assigned just after.
                wis.DataAvailable += new EventHandler<WaveInEventArgs>(wis_DataAvailable);
                wis.StartRecording();
                int errorCode = -1;
                sess_id = iFlyTTS.Ptr2Str(ASRDll.QISRSessionBegin(System.String.Empty, sess_param, ref errorCode));

                // Undoes the subscription and recording on failure and leaves voice_flag false, so
                // a later iatStart retries from scratch. Removing a fresh delegate works because
                // delegate equality compares target and method.
                if (errorCode != 0)
                {
                    wis.DataAvailable -= new EventHandler<WaveInEventArgs>(wis_DataAvailable);
                    wis.StopRecording();
                    throw new Exception("QISRSessionBegin失败，错误代码:" + ((ErrorCode)errorCode).ToString("G"));
                }
                voice_flag = true;

                // The thread starts only after the session exists, since StateCheck uses sess_id
                // immediately.
                satecheck = new Thread(StateCheck);
                satecheck.Start();
            }
        }

        /// <summary>
        /// 设置停止离线语音
        /// </summary>
        public void iatStop()
        {
            if (voice_flag == true)
            {
                // The thread is aborted first so it cannot open a new session after the
                // QISRSessionEnd below.
                satecheck.Abort();
                Console.WriteLine("iatstop...");
                // Unlike StopRecoding, iatStop neither flushes remaining results nor calls
                // QISRFini, so the engine stays initialized and iatStart can run again.
                int retc = ASRDll.QISRSessionEnd(sess_id, System.String.Empty);
                ISREnd?.Invoke(this, new EventArgs());
                wis.DataAvailable -= new EventHandler<WaveInEventArgs>(wis_DataAvailable);
                wis.StopRecording();
                voice_flag = false;
            }
        }

        /// <summary>
        /// Polls about every 300 ms. When the endpoint detector reports speech ended or timed out,
        /// it closes the audio stream, drains results into DataArrived, ends the session and opens
        /// a new one, so live capture is recognized utterance by utterance. It stops only when
        /// aborted or when the session end or reset fails.
        /// </summary>
        private void StateCheck()
        {
            while (true)
            {
                if (Ep_status != EpStatus.ISR_EP_NULL) RecEpStates?.Invoke(this, new RecEpStatesEventArgs(true));
                else RecEpStates?.Invoke(this, new RecEpStatesEventArgs(false));

                // While Ep_status is in either of these states, wis_DataAvailable writes nothing,
                // so captured audio is dropped until the reset below.
                if ((Ep_status == EpStatus.ISR_EP_AFTER_SPEECH) || (Ep_status == EpStatus.ISR_EP_TIMEOUT))
                {
                    rsl_getting = true; int retc = -1;
                    // A zero-length write with the LAST status tells the engine no more audio is
                    // coming and refreshes both status fields.
                    retc = ASRDll.QISRAudioWrite(sess_id, IntPtr.Zero, 0, AudioStatus.ISR_AUDIO_SAMPLE_LAST, ref Ep_status, ref Rec_status);


                    int tries = 0;
                    // Polls without blocking until the engine reports SPEECH_COMPLETE, or until
                    // one of the breaks below.
                    while (!((Rec_status == RecogStatus.ISR_REC_STATUS_SPEECH_COMPLETE)))//接收音频识别结果！
                    {
                        IntPtr rstptrnew = ASRDll.QISRGetResult(sess_id, ref Rec_status, 0, ref retc);
                        if (retc == 0)
                        {
                            if (rstptrnew != IntPtr.Zero)
                            {
                                string rstr = iFlyTTS.Ptr2Str(rstptrnew);
                                DataArrived?.Invoke(this, new DataArrivedEventArgs(rstr));
                                Console.WriteLine("frome state check thread: " + rstr);

                            }
                            else
                            {
                                // tries counts only empty polls. Each one costs 100 ms here plus
                                // 100 ms below, so about 21 empties (roughly 4.2 s) end the wait.
                                tries++; Thread.Sleep(100);Console.Write(String.Format("【Try to Get {0} Times】", tries));
                                if (tries > 20)
                                {
                                    break;//尝试多次很有可能没有结果
                                }

                            }

                        }
                        else
                        {
                            // Any error code ends draining; the session is still closed or reset
                            // below.
                            Console.WriteLine(string.Format("<-ERROR->:  ret:{0} rec_state{1}", retc, Rec_status));
                            break;
                        }
                        Thread.Sleep(100);
                    }
                    // After giving up on results, the whole engine is reset with QISRFini and
                    // QISRInit instead of ending just the session; retc then holds QISRInit's
                    // result.
                    if (tries > 20)
                    {
                        retc = ASRDll.QISRFini();
                        retc = ASRDll.QISRInit(acot_param);
                    }
                    else
                    {
                        retc = ASRDll.QISRSessionEnd(sess_id, System.String.Empty);
                    }
                    // On success the shared states go back to NULL, so the next captured buffer is
                    // written as FIRST into the new session.
                    if (retc == 0)//完成一次会话！
                    {

                        Ep_status = EpStatus.ISR_EP_NULL;
                        Rec_status = RecogStatus.ISR_REC_NULL;
                        // The new session's error code lands in retc and is only printed, not
                        // checked.
                        sess_id = iFlyTTS.Ptr2Str(ASRDll.QISRSessionBegin(System.String.Empty, sess_param, ref retc));
                        Console.WriteLine(string.Format("begin session info:{0}", retc));
                    }
                    else
                    {
                        Console.WriteLine(string.Format("【<-ERROR->:QISRSessionEnd】:  ret:{0} rec_state{1}", retc, Rec_status));
                        // Leaves the outer loop and ends the thread, with rsl_getting still true.
                        break;
                    }
                    rsl_getting = false;
                }
                Thread.Sleep(300);
                // Status text gives the session id, both states and the audiolist count.
                RecRunning?.Invoke(this, new DataArrivedEventArgs(String.Format("ssid:{0} epstate:{1} recstate:{2} audiolist:<{3}>", sess_id, Ep_status, Rec_status, audiolist.Count)));

            }
        }


        /// <summary>
        /// Polling variant that writes queued audio from audiolist itself instead of relying on
        /// wis_DataAvailable, then drains results with GetResult and restarts the session.
        /// </summary>
        private void StateCheck_old()
        {
            int retc = -1;
            uint audioperlength = bytelength;
            while (true)
            {
                // Needs more than two queued buffers and writes the second-newest one; for Count 5
                // that is index 3.
                if (audiolist.Count > 2)
                {
                    IntPtr wfc = audiolist[audiolist.Count - 2];
                    if (Ep_status == EpStatus.ISR_EP_NULL)
                    {
                        retc = ASRDll.QISRAudioWrite(sess_id, wfc, audioperlength, AudioStatus.ISR_AUDIO_SAMPLE_FIRST, ref Ep_status, ref Rec_status);
                    }
                    else if (Ep_status == EpStatus.ISR_EP_LOOKING_FOR_SPEECH)
                    {
                        retc = ASRDll.QISRAudioWrite(sess_id, wfc, audioperlength, AudioStatus.ISR_AUDIO_SAMPLE_CONTINUE, ref Ep_status, ref Rec_status);
                    }
                    else if (Ep_status == EpStatus.ISR_EP_IN_SPEECH)
                    {
                        retc = ASRDll.QISRAudioWrite(sess_id, wfc, audioperlength, AudioStatus.ISR_AUDIO_SAMPLE_CONTINUE, ref Ep_status, ref Rec_status);
                    }
                    else if ((Ep_status == EpStatus.ISR_EP_AFTER_SPEECH) || (Ep_status == EpStatus.ISR_EP_TIMEOUT))
                    {
                        // Calls GetResult back to back without sleeping until the engine reports
                        // SPEECH_COMPLETE.
                        while (!(Rec_status == RecogStatus.ISR_REC_STATUS_SPEECH_COMPLETE))
                        {
                            GetResult();
                        }
                        retc = ASRDll.QISRSessionEnd(sess_id, System.String.Empty);
                        Ep_status = EpStatus.ISR_EP_NULL;
                        Rec_status = RecogStatus.ISR_REC_NULL;
                        sess_id = iFlyTTS.Ptr2Str(ASRDll.QISRSessionBegin(System.String.Empty, sess_param, ref retc));
                    }


                }
                Thread.Sleep(waitTime);
                Console.WriteLine(String.Format("{0} {1} ", Ep_status, Rec_status));
                RecRunning?.Invoke(this, new DataArrivedEventArgs(String.Format("{0} {1}", Ep_status, Rec_status)));
            }


        }

        /// <summary>
        /// 设置离线语音停止
        /// </summary>
        public void StopRecoding()
        {
            // StateCheck and the microphone handler are stopped first, as in iatStop, so neither
            // uses the engine after the shutdown below.
            if (satecheck != null && satecheck.IsAlive)
            {
                satecheck.Abort();
            }
            // Clearing voice_flag here lets iatStart start again, but this path also shuts the
            // engine down.
            wis.DataAvailable -= new EventHandler<WaveInEventArgs>(wis_DataAvailable);
            voice_flag = false;
            wis.StopRecording();//停止采集音频数据
            // Local status variables keep the final flush from touching the shared Ep_status and
            // Rec_status fields.
            AudioStatus asit = AudioStatus.ISR_AUDIO_SAMPLE_LAST;
            EpStatus es = EpStatus.ISR_EP_NULL;
            RecogStatus rs = RecogStatus.ISR_REC_NULL;
            RecogStatus rstrs = RecogStatus.ISR_REC_NULL;

            //发送最后一帧语音数据(类型为空，数据长度为0)
            int retc = ASRDll.QISRAudioWrite(sess_id, IntPtr.Zero, 0, asit, ref es, ref rs);
            // If the final write fails, the exception leaves the session open and skips ISREnd.
            if (retc != 0) throw new Exception("QISRAudioWrite write last audio err,errCode=" + ((ErrorCode)retc).ToString("G"));

            // Polls every 200 ms with no wait inside the engine. Any error code throws, and the
            // loop exits only when the engine reports SPEECH_COMPLETE.
            do
            {
                IntPtr rstptr = ASRDll.QISRGetResult(sess_id, ref rstrs, 0, ref retc);
                if (retc != 0) throw new Exception("QISRGetResult err,errCode=" + ((ErrorCode)retc).ToString("G"));
                if (rstptr != IntPtr.Zero)
                {
                    string rst = iFlyTTS.Ptr2Str(rstptr);
                    DataArrived?.Invoke(this , new DataArrivedEventArgs(rst));
                    Console.WriteLine("传完音频后返回结果！-->" + rst);
                }
                Thread.Sleep(200);
            } while (!(rstrs == RecogStatus.ISR_REC_STATUS_SPEECH_COMPLETE));
            retc = ASRDll.QISRSessionEnd(sess_id, String.Empty);//关闭会话线程
            // After this shutdown, QISRInit is called again only by a new instance's constructor.
            retc = ASRDll.QISRFini();

           // Raised only after all remaining results have gone through DataArrived.
           ISREnd?.Invoke(this, new EventArgs());//输出： ISR过程结束  
        }


        /// <summary>
        /// Runs Audio2Txt on a thread-pool thread and returns at once. Nothing waits on it, and
        /// Audio2Txt catches its own exceptions, so results arrive only through DataArrived, ISREnd
        /// and outFile.
        /// </summary>
        public void Audio2TxtAsync(string inFile,string outFile=null)
        {
            dltSpeek sp = new dltSpeek(Audio2Txt);
            sp.BeginInvoke(inFile,outFile, null, null);
        }
        /// <summary>
        /// Streams a WAV or PCM file to a new session in 20480-byte chunks, raising DataArrived and
        /// collecting text for partial and final results, then optionally writes the text to
        /// outFile. The finally block ends the session and calls QISRFini, like StopRecoding.
        /// </summary>
        public void Audio2Txt(string inFile, string outFile = null)
        {
            int retc = 0;//返回值
            string txtrst = "";
            try
            {
                sess_id = iFlyTTS.Ptr2Str(ASRDll.QISRSessionBegin(System.String.Empty, sess_param, ref retc));
                #region 读取文件给音频数据
                if (File.Exists(inFile) == false)
                    throw new Exception("文件" + inFile + "不存在！");

                // The extension test uses the last three characters case-insensitively, so "a.Wav"
                // passes. A path shorter than three characters makes Substring throw, and the
                // catch below reports it.
                if (inFile.Substring(inFile.Length - 3, 3).ToUpper() != "WAV" && inFile.Substring(inFile.Length - 3, 3).ToUpper() != "PCM")
                    throw new Exception("音频文件格式不对！");
                FileStream fs = new FileStream(inFile, FileMode.Open);//文件流定义
                

                // The audio data is taken to begin right after a 44-byte header; PCM files are
                // read from byte 0.
                if (inFile.Substring(inFile.Length - 3, 3).ToUpper() == "WAV")//音频是WAV格式，掐头(44个字节)
                    fs.Position = 44;
                

                byte[] audiobytes = new byte[BUFFER_NUM];//要读取的缓冲区
                
                // One unmanaged buffer is reused for every chunk and freed after the final write,
                // or before throwing on a failed write.
                IntPtr fsptr    = Marshal.AllocHGlobal(BUFFER_NUM);//分配要写的文件音频非托管内存片区
                int readcout;
                AudioStatus asit = AudioStatus.ISR_AUDIO_SAMPLE_CONTINUE;
                EpStatus es = EpStatus.ISR_EP_NULL;
                RecogStatus rs  = RecogStatus.ISR_REC_NULL;
                RecogStatus rstrs = RecogStatus.ISR_REC_NULL;
                #endregion


                // For example, a 100,000-byte PCM file is sent as four 20480-byte chunks and a
                // final 18080-byte chunk.
                while (fs.Position != fs.Length)
                {
                    readcout = fs.Read(audiobytes, 0, BUFFER_NUM);
                    // The whole managed buffer is copied, but only readcout bytes are passed to
                    // the engine, so leftover bytes from the previous chunk are not sent.
                    Marshal.Copy(audiobytes, 0, fsptr, audiobytes.Length);

                    // Every chunk, including the first, is sent with the CONTINUE status.
                    retc = ASRDll.QISRAudioWrite(sess_id, fsptr, (uint)readcout, asit, ref es, ref rs);
                    if (retc != 0)
                    {
                        fs.Close();
                        Marshal.FreeHGlobal(fsptr);
                        throw new Exception("QISRAudioWrite err,errCode=" + ((ErrorCode)retc).ToString("G"));
                    }
                    // A partial result is fetched only when the write reports SUCCESS, and the
                    // fetch may block for up to waitTime (1000 ms).
                    if (rs == RecogStatus.ISR_REC_STATUS_SUCCESS)//已经获得部分音频的识别结果
                    {
                        IntPtr rstptrnew = ASRDll.QISRGetResult(sess_id, ref rstrs, waitTime, ref retc);
                        if (rstptrnew != IntPtr.Zero)
                        {
                            string rstr = iFlyTTS.Ptr2Str(rstptrnew);
                            DataArrived?.Invoke(this, new DataArrivedEventArgs(rstr));
                            txtrst += rstr;
                            Console.WriteLine("返回部分结果！:" + rstr);

                        }
                    }

                    


                    // Waits 500 ms between chunks, so the 100,000-byte example spends about 2.5 s
                    // in sleeps alone.
                    Thread.Sleep(500); 
                }
                fs.Close();

                asit = AudioStatus.ISR_AUDIO_SAMPLE_LAST;
                // A zero-length LAST write closes the audio stream before the final results are
                // collected.
                retc = ASRDll.QISRAudioWrite(sess_id, IntPtr.Zero, 0, asit, ref es, ref rs);
                Marshal.FreeHGlobal(fsptr);
                if (retc != 0) throw new Exception("QISRAudioWrite write last audio err,errCode=" + ((ErrorCode)retc).ToString("G"));

                // Ends on SPEECH_COMPLETE or after 31 passes, since the post-increment test breaks
                // once tries was 30. Each pass may wait up to 1000 ms plus the 200 ms sleep.
                int tries = 0;
                while (true)
                {
                    IntPtr rstptr = ASRDll.QISRGetResult(sess_id, ref rstrs, waitTime, ref retc);
                    if (rstptr != IntPtr.Zero)
                    {
                        string rst = iFlyTTS.Ptr2Str(rstptr);
                        DataArrived?.Invoke(this, new DataArrivedEventArgs(rst));

                        txtrst += rst;

                        Console.WriteLine("传完音频后返回结果！:" + rst);
                    }
                    // The error check follows result handling, so text returned with an error is
                    // still raised and collected before the throw.
                    if (retc != 0) throw new Exception("QISRGetResult err,errCode=" + ((ErrorCode)retc).ToString("G"));
                    Thread.Sleep(200);
                    if (rstrs == RecogStatus.ISR_REC_STATUS_SPEECH_COMPLETE) break;
                    if (tries++ >= 30) break;
                }
                if (outFile != null)
                {
                    FileStream outfs = new FileStream(outFile, FileMode.Create);//文件输出流
                    // Encoding.Default is the system ANSI code page on .NET Framework; the byte
                    // count is computed with the same encoding, so the whole text is written.
                    outfs.Write(Encoding.Default.GetBytes(txtrst), 0, Encoding.Default.GetByteCount(txtrst));
                    outfs.Close();
                }

            }
            catch (Exception e)
            {
                // Errors are only printed; the finally block still ends the session and raises
                // ISREnd.
                Console.WriteLine(e.Message);
            }
            finally
            {
                retc = ASRDll.QISRSessionEnd(sess_id, String.Empty);//关闭会话线程
                retc = ASRDll.QISRFini();

                ISREnd?.Invoke(this , new EventArgs());//输出： ISR过程结束
            }
        }

        /// <summary>
        /// Non-blocking poll that updates the shared Rec_status field and raises DataArrived when
        /// text is returned; errors are only printed.
        /// </summary>
        private void GetResult()
        {
            int retc = -1;
            IntPtr rstptr = ASRDll.QISRGetResult(sess_id, ref Rec_status, 0, ref retc);
            if (retc != 0)
            {
                Console.WriteLine(string.Format("ret:{0} rec_state{1}",retc, Rec_status));
            }
            else
            {
                if (rstptr != IntPtr.Zero)
                {
                    string rst = iFlyTTS.Ptr2Str(rstptr);
                    DataArrived?.Invoke(this, new DataArrivedEventArgs(rst));
                    Console.WriteLine(rst);
                }
            }
        }

        private void resulttime()
        {
            Thread.Sleep(2);
            this.getresult_timeout = true;
        }

        /// <summary>
        /// Copies each captured buffer into unmanaged memory and writes it to the current session.
        /// The status sent depends on the shared endpoint state: FIRST while it is NULL, CONTINUE
        /// while looking for or in speech, and no write at all in other states.
        /// </summary>
        void wis_DataAvailable(object sender, WaveInEventArgs e)
        {
            int retc = -1;
            // Allocates exactly the recorded length, for example 16000 bytes for a full 500 ms
            // buffer, and frees it at the end of the method after the synchronous write returns.
            IntPtr wfc = Marshal.AllocHGlobal(e.BytesRecorded);
            
            Marshal.Copy(e.Buffer, 0, wfc, e.BytesRecorded);
            
            if (Ep_status == EpStatus.ISR_EP_NULL)
            {
                retc = ASRDll.QISRAudioWrite(sess_id, wfc, (uint)e.BytesRecorded, AudioStatus.ISR_AUDIO_SAMPLE_FIRST, ref Ep_status, ref Rec_status);
            }
            else if (Ep_status == EpStatus.ISR_EP_LOOKING_FOR_SPEECH)
            {
                retc = ASRDll.QISRAudioWrite(sess_id, wfc, (uint)e.BytesRecorded, AudioStatus.ISR_AUDIO_SAMPLE_CONTINUE, ref Ep_status, ref Rec_status);
            }
            else if (Ep_status == EpStatus.ISR_EP_IN_SPEECH)
            {
                retc = ASRDll.QISRAudioWrite(sess_id, wfc, (uint)e.BytesRecorded, AudioStatus.ISR_AUDIO_SAMPLE_CONTINUE, ref Ep_status, ref Rec_status);
            }

            Marshal.FreeHGlobal(wfc);
        }
    }
    
}
