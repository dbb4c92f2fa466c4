/*
 * Writes transcription and recognition output: transcript documents, subtitle files, history and
 * run logs, and page-by-page OCR result files. Output goes beside the source or into the
 * configured directory through outPath. Subtitles always land in the program's temp folder under a
 * name from srtPath, and a copy may be made from there. The data-string saveResult overloads
 * deserialize service JSON, trim it for unregistered use and feed the list overload. For page
 * files, CreateFile must run before AppendPage2File, which expects the file, and for xlsx the
 * workbook with its sheet, to exist already.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using aliyun_api_gateway_sdk.Util;
using DazzleUI2.Demo.config;
using DazzleUI2.Demo.util;
using Newtonsoft.Json;

namespace UIShell.WpfShellPlugin
{
    /// <summary>
    /// 保存转写、识别结果和日志文件。结果写在源文件旁，设置了输出目录(Myself)时写在该目录下。
    /// </summary>
    public static class OperateSaveFile
    {
        /// <summary>未注册版只转写前5分钟</summary>
        private const int TrialMs = 5 * 60 * 1000;

        /// <summary>源文件路径对应的输出路径，如 "D:\a\b.mp3" 在输出目录 "E:\out" 下为 "E:\out\b.mp3"</summary>
        internal static string outPath(string path)
        {
            OutputSettings s = ConfigMy.GetSettings();
            // The substring starts at the last backslash and keeps it, so s.Path should not end
            // with one; a path with no backslash makes Substring throw.
            return s.Myself ? s.Path + path.Substring(path.LastIndexOf("\\")) : path;
        }

        /// <summary>
        /// EditWindow 读取的字幕文件名，与 ReadDataResult/saveSrt2File 的拼法相同：程序目录下的 temp 文件夹里，
        /// 只从文件名部分去掉非法文件名字符
        /// </summary>
        internal static string srtPath(string path)
        {
            // The name comes from a hash of the full path, so one source always maps to the same
            // subtitle file; Base64 can contain '/', which is among the removed characters.
            StringBuilder sbd = new StringBuilder(MessageDigestUtil.Base64AndMD5(path));
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                sbd.Replace(c.ToString(), string.Empty);
            }
            return AppDomain.CurrentDomain.BaseDirectory + "temp\\" + sbd.ToString() + "-字幕.srt";
        }

        /// <summary>
        /// 写 "&lt;音频&gt;-文稿-转写结果.doc"（每句一段）和字幕文件（序号、时间、一行文字、空行）；
        /// Srt 设置打开时字幕另存一份在文稿旁。lfasrType 为转写的音频类型，两种类型结果格式相同。
        /// </summary>
        public static void saveResult(string path, List<DataResult> li, string lfasrType)
        {
            StringBuilder srt = new StringBuilder();
            List<string> doc = new List<string>();
            // Numbering starts at 1 and skips null entries, so cue numbers stay consecutive.
            int index = 1;
            // 出错的分段为 null
            foreach (DataResult dr in li.Where(d => d != null))
            {
                // Blank sentences still get a subtitle cue so numbering follows the times; they
                // are left out of the document only.
                srt.Append(index++ + "\r\n" + getStrTime(dr.Bg) + " --> " + getStrTime(dr.Ed) + "\r\n" + dr.Onebest + "\r\n\r\n");
                if (!string.IsNullOrWhiteSpace(dr.Onebest))
                {
                    doc.Add(dr.Onebest);
                }
            }
            WordUtil.WordWrite(outPath(path) + "-文稿-转写结果.doc", string.Join("\r\n\r\n", doc));
            // 程序目录下的 temp 文件夹不一定已建
            Directory.CreateDirectory(Path.GetDirectoryName(srtPath(path)));
            // UTF8Encoding(true) writes a byte order mark at the start of the file.
            File.WriteAllText(srtPath(path), srt.ToString(), new UTF8Encoding(true));
            if (ConfigMy.GetSettings().Srt)
            {
                // The true argument overwrites any earlier subtitle copy beside the document.
                File.Copy(srtPath(path), outPath(path) + "-字幕.srt", true);
            }
        }

        /// <summary>
        /// 长音频转写结果（bg、ed、onebest 项的 JSON 数组）写成文稿和字幕；未注册版只留前5分钟并加上提示。
        /// </summary>
        public static void saveResult(string data, VoiceFileInfo vfi, bool isRegistered)
        {
            List<DataResult> li = JsonConvert.DeserializeObject<List<DataResult>>(data);
            if (!isRegistered)
            {
                // TakeWhile stops at the first sentence starting after 300000 ms, so it relies on
                // sentences being ordered by Bg; a sentence starting at 299000 is kept whole even
                // if it ends later.
                li = li.TakeWhile(dr => dr.Bg <= TrialMs).ToList();
                // The notice sits at the last kept end time, or 0 when nothing was kept, so it
                // becomes the final cue.
                int end = li.Count > 0 ? li.Last().Ed : 0;
                li.Add(new DataResult() { Bg = end, Ed = end, Onebest = "-----------未注册版为您试转前5分钟---------" });
            }
            saveResult(vfi.Path, li, vfi.LfasrType);
        }

        /// <summary>
        /// 去语气词或分词的任务的结果，项的格式相同；未注册版同样只留前5分钟并加上提示。
        /// </summary>
        public static void saveResult20(string data, VoiceFileInfo vfi)
        {
            saveResult(data, vfi, DazzleUI2.Demo.Properties.Settings.Default.isRegistered);
        }

        /// <summary>
        /// 转写记录追加到 logs\history.log（ZXJLPage 读取），字段以 "@#&amp;" 分隔：任务号、路径、时长、类型、
        /// 时间、appid、secret_key，再有 LfasrType 和三个转写参数时接在后面。
        /// </summary>
        public static void saveLog(VoiceFileInfo vfi)
        {
            List<string> fields = new List<string> { vfi.Taskid, vfi.Path, vfi.Len.ToString(), vfi.type, vfi.operateTime, vfi.appid, vfi.secret_key };
            // LfasrType is added whenever s2TParam exists, even if it is null, so the three
            // parameters always land in the 9th to 11th fields.
            if (vfi.LfasrType != null || vfi.s2TParam != null)
            {
                fields.Add(vfi.LfasrType);
            }
            if (vfi.s2TParam != null)
            {
                fields.Add(vfi.s2TParam.RetentiveModalWords.ToString());
                fields.Add(vfi.s2TParam.DistinguishSpeaker.ToString());
                fields.Add(vfi.s2TParam.HasParticiple.ToString());
            }
            // The path is relative to the working directory, like the logs folder that appendLog
            // creates.
            appendLog("logs//history.log", string.Join("@#&", fields));
        }

        /// <summary>运行日志，追加到 logs\log.txt</summary>
        public static void saveLog(string message)
        {
            appendLog("logs//log.txt", message);
        }

        private static void appendLog(string path, string line)
        {
            // CreateDirectory does nothing when the folder already exists, so every append can
            // call it.
            Directory.CreateDirectory("logs");
            File.AppendAllText(path, line + "\r\n");
        }

        /// <summary>新建（覆盖）图片的识别结果 "&lt;图片&gt;-文稿-识别结果.doc"</summary>
        public static void save2File(string path, string text)
        {
            WordUtil.WordWrite4Ocr(outPath(path) + "-文稿-识别结果.doc", text);
        }

        /// <summary>识别结果追加到该图片的结果文件</summary>
        public static void append2File(string path, string text)
        {
            WordUtil.WordAppend4Ocr(outPath(path) + "-文稿-识别结果.doc", text);
        }

        /// <summary>删掉并按扩展名新建空的结果文件（docx、doc、xlsx，其余为文本）</summary>
        public static void CreateFile(string path)
        {
            // File.Delete does nothing when the file is missing, so this both creates a new file
            // and resets an old one.
            File.Delete(path);
            string ext = Path.GetExtension(path).ToLower();
            if (ext == ".docx")
            {
                WordUtil.createDocX(path);
            }
            else if (ext == ".doc")
            {
                WordUtil.createDoc(path);
            }
            else if (ext == ".xlsx")
            {
                NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
                // One sheet is created here because AppendPage2File writes into sheet 0.
                wb.CreateSheet();
                writeXlsx(path, wb);
            }
            else
            {
                File.WriteAllText(path, "");
            }
        }

        /// <summary>一页识别文字追加到 CreateFile 建的结果文件；xlsx 每段一行，txt 的每页以空行结束</summary>
        public static void AppendPage2File(string path, string text)
        {
            string ext = Path.GetExtension(path).ToLower();
            if (ext == ".docx")
            {
                WordUtil.appendPageDocX(path, text);
            }
            else if (ext == ".doc")
            {
                WordUtil.appendPageDoc(path, text);
            }
            else if (ext == ".xlsx")
            {
                NPOI.XSSF.UserModel.XSSFWorkbook wb;
                // The workbook is read fully and the stream closed before writeXlsx reopens the
                // same path with FileMode.Create.
                using (FileStream fs = File.OpenRead(path))
                {
                    wb = new NPOI.XSSF.UserModel.XSSFWorkbook(fs);
                }
                NPOI.SS.UserModel.ISheet sheet = wb.GetSheetAt(0);
                // Each paragraph separated by a blank line becomes one row in column A, and empty
                // pieces are dropped.
                foreach (string item in text.Split(new string[] { "\r\n\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // PhysicalNumberOfRows is used as the next index, which holds while rows run
                    // from 0 without gaps, as they do when only this code writes them.
                    sheet.CreateRow(sheet.PhysicalNumberOfRows).CreateCell(0).SetCellValue(item);
                }
                writeXlsx(path, wb);
            }
            else
            {
                File.AppendAllText(path, text + "\r\n\r\n");
            }
        }

        private static void writeXlsx(string path, NPOI.XSSF.UserModel.XSSFWorkbook wb)
        {
            using (FileStream fs = new FileStream(path, FileMode.Create))
            {
                wb.Write(fs);
            }
        }

        /// <summary>毫秒数写成字幕时间 "HH:MM:SS,mmm"，如 62500 为 "00:01:02,500"</summary>
        public static string getStrTime(int ms)
        {
            // Hours do not wrap past 24; 3723004 gives 01:02:03,004.
            return string.Format("{0:D2}:{1:D2}:{2:D2},{3:D3}", ms / 3600000, ms / 60000 % 60, ms / 1000 % 60, ms % 1000);
        }
    }
}
