/*
 * Writes transcription or OCR text into Word documents, using NPOI's XWPF classes for most methods
 * and the Open XML SDK for the DocX create and append pair. Text is split into blocks at each
 * blank line, and each block becomes its own paragraph or run. The append methods need an existing
 * document at the path, such as one made by the matching create method. The write and create
 * methods overwrite any file already there.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml;
using NPOI.XWPF.UserModel;

namespace DazzleUI2.Demo.util
{
    class WordUtil
    {

        /// <summary>
        /// Creates a new document with a bordered, bold red title line, then one indented 12-point
        /// paragraph per text block, and overwrites the file at path.
        /// </summary>
        public static void WordWrite(string path, string content)
        {
            XWPFDocument document = new XWPFDocument();
            XWPFParagraph paragraphTitle = document.CreateParagraph();
            paragraphTitle.Alignment = ParagraphAlignment.LEFT;
            paragraphTitle.BorderBottom = Borders.Double;
            paragraphTitle.BorderTop = Borders.Double;
            paragraphTitle.BorderRight = Borders.Double;
            paragraphTitle.BorderLeft = Borders.Double;
            XWPFRun titleRun = paragraphTitle.CreateRun();
            titleRun.SetText("1、转写结果");
            titleRun.IsBold = true;
            titleRun.SetColor("FF0000"); 
            // The pattern is a literal CR LF CR LF, so IgnoreCase changes nothing. For example,
            // "a\r\n\r\nb" gives two paragraphs; empty text, or text without a blank line, gives
            // one paragraph; a trailing blank line adds an empty last paragraph.
            string[] strArray = Regex.Split(content, "\r\n\r\n", RegexOptions.IgnoreCase);
            foreach (var item in strArray)
            {
                XWPFParagraph paragraph = document.CreateParagraph();
                // Body paragraph layout: a first-line indent of 500, the font set for the
                // complex-script range only, size 12, and text raised by TextPosition 7.
                paragraph.IndentationFirstLine = 500;
                XWPFRun paragraphRun = paragraph.CreateRun();
                paragraphRun.SetFontFamily("宋体", FontCharRange.CS);
                paragraphRun.FontSize = 12;
                paragraphRun.TextPosition = 7;
                paragraphRun.SetText(item);

            }
            // FileMode.Create truncates an existing file, so a shorter document leaves no old
            // bytes behind.
            var stream = new FileStream(path, FileMode.Create);
            document.Write(stream);
            stream.Close();
        }



        /// <summary>
        /// Same layout as WordWrite, only with a different title text.
        /// </summary>
        public static void WordWrite4Ocr(string path,string content)
        {
            XWPFDocument document = new XWPFDocument();
            XWPFParagraph paragraphTitle = document.CreateParagraph();
            paragraphTitle.Alignment = ParagraphAlignment.LEFT;
            paragraphTitle.BorderBottom = Borders.Double;
            paragraphTitle.BorderTop = Borders.Double;
            paragraphTitle.BorderRight = Borders.Double;
            paragraphTitle.BorderLeft = Borders.Double;
            XWPFRun titleRun = paragraphTitle.CreateRun();
            titleRun.SetText("1、识别结果");
            titleRun.IsBold = true;
            titleRun.SetColor("FF0000");
            string[] strArray = Regex.Split(content, "\r\n\r\n", RegexOptions.IgnoreCase);
            foreach (var item in strArray)
            {
                XWPFParagraph paragraph = document.CreateParagraph();
                paragraph.IndentationFirstLine = 500;
                XWPFRun paragraphRun = paragraph.CreateRun();
                paragraphRun.SetFontFamily("宋体", FontCharRange.CS);
                paragraphRun.FontSize = 12;
                paragraphRun.TextPosition = 7;
                paragraphRun.SetText(item);

            }
            var stream = new FileStream(path, FileMode.Create);
            document.Write(stream);
            stream.Close();
        }




        /// <summary>
        /// Loads the whole document at path into memory, adds one paragraph per text block with
        /// WordWrite's body style, then writes everything back over the file.
        /// </summary>
        public static void WordAppend4Ocr(string path, string content)
        {
            var fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            XWPFDocument document = new XWPFDocument(fs);

            string[] strArray = Regex.Split(content, "\r\n\r\n", RegexOptions.IgnoreCase);
            foreach (var item in strArray)
            {
                XWPFParagraph paragraph = document.CreateParagraph();
                paragraph.IndentationFirstLine = 500;
                XWPFRun paragraphRun = paragraph.CreateRun();
                paragraphRun.SetFontFamily("宋体", FontCharRange.CS);
                paragraphRun.FontSize = 12;
                paragraphRun.TextPosition = 7;
                paragraphRun.SetText(item);

            }
            // The read handle allows only other readers, so it must be closed before the same path
            // is opened for writing. FileMode.Create truncates, so no bytes of a longer old package
            // are left behind the new one.
            fs.Close();
            var stream = new FileStream(path, FileMode.Create);
            document.Write(stream);
            stream.Flush();
            stream.Close();
        }






        /// <summary>
        /// 创建文档
        /// </summary>
        /// 
        internal static void createDoc(string path)
        {
            // Writes a document with no paragraphs, which appendPageDoc can then add to.
            XWPFDocument document = new XWPFDocument();//doc

            var stream = new FileStream(path, FileMode.Create);
            document.Write(stream);
            stream.Close();
        }

        /// <summary>
        /// Creates a .docx with an empty body, which appendPageDocX needs because it appends to
        /// Body.
        /// </summary>
        internal static void createDocX(string path)
        {
            using (var myWordDocument = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
            {
                var mainPart = myWordDocument.AddMainDocumentPart();
                mainPart.Document = new DocumentFormat.OpenXml.Wordprocessing.Document();
                mainPart.Document.AppendChild(new DocumentFormat.OpenXml.Wordprocessing.Body());
                mainPart.Document.Save();
            }
        }

        /// <summary>
        /// 追加字符到doc
        /// </summary>
        /// <param name="toPath"></param>
        /// <param name="dataStr"></param>
        internal static void appendPageDoc(string toPath, string dataStr)
        {
            // Same load, append and rewrite as WordAppend4Ocr.
            var fs = new FileStream(toPath, FileMode.Open, FileAccess.Read);
            XWPFDocument document = new XWPFDocument(fs);

            string[] strArray = Regex.Split(dataStr, "\r\n\r\n", RegexOptions.IgnoreCase);
            foreach (var item in strArray)
            {
                XWPFParagraph paragraph = document.CreateParagraph();
                paragraph.IndentationFirstLine = 500;
                XWPFRun paragraphRun = paragraph.CreateRun();
                paragraphRun.SetFontFamily("宋体", FontCharRange.CS);
                paragraphRun.FontSize = 12; 
                paragraphRun.TextPosition = 7;
                paragraphRun.SetText(item );

            }
            fs.Close(); 
            var stream = new FileStream(toPath, FileMode.Create);
            document.Write(stream);
            stream.Flush();
            stream.Close(); 
        }

        internal static void appendPageDocX(string toPath, string dataStr)
        {
            // Opened for editing; Document.Save stores the changes, and disposing the package at
            // the end of the using block writes them out.
            using (WordprocessingDocument myWordDocument = WordprocessingDocument.Open(toPath, true))
            {
                MainDocumentPart mainPart = myWordDocument.MainDocumentPart;
                // All blocks of one call go into a single new paragraph, separated by line breaks
                // rather than paragraph ends.
                DocumentFormat.OpenXml.Wordprocessing.Paragraph para = mainPart.Document.Body.AppendChild(new DocumentFormat.OpenXml.Wordprocessing.Paragraph());
                string[] strArray = Regex.Split(dataStr, "\r\n\r\n", RegexOptions.IgnoreCase);
                // Every element of the split is written, the last one too: "a\r\n\r\nb" writes a
                // and b.
                for (int i = 0; i < strArray.Count(); i++)
                {
                    string item = strArray[i];
                    Run para_run = para.AppendChild(new Run());
                    para_run.AppendChild(new Text(item));
                    // Each block ends with a line break, so the next block starts on a new line.
                    para_run.AppendChild(new Break());
                }
                // A trailing run adds one more line break, so after the last block's own break the
                // paragraph ends with an empty line.
                para.AppendChild(new Run(new OpenXmlElement[1]{
                   new Break()
                        {
                              Type = BreakValues.TextWrapping
                        }
                }));
                mainPart.Document.Save();
            }
        }




    }
}
