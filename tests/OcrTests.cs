/*
 * Draws a two-line PNG, sends it through OcrGeneralRequest.Headers to the OCR endpoint of a
 * StandInServer, parses the answer with IFlyOcrUtil.parse and writes it with
 * OperateSaveFile.save2File, then reads the Word file back with NPOI. The same parsed Data is then
 * appended twice to a .docx and a .txt made by CreateFile, to check that pages stay in order. A
 * text file named as an image must make parse throw. ocr_general_url is static, so it is set only
 * while the server is alive and before the first request.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using DazzleUI2.Demo.ifly.ocr;
using DazzleUI2.Demo.ifly.ocr.model;
using DocumentFormat.OpenXml.Packaging;
using NPOI.XWPF.UserModel;
using UIShell.WpfShellPlugin;
using Xunit;

namespace Tests
{
    /// <summary>
    /// OcrPage's OCR to Word: OcrGeneralRequest posts the image to the OCR service (stand-in),
    /// IFlyOcrUtil.parse reads the answer and OperateSaveFile.save2File writes the Word file.
    /// </summary>
    public class OcrTests
    {
        [Fact]
        public void TwoLineImage_WordFileHasALineAParagraph_UnreadableImageFails()
        {
            // A GUID name keeps runs apart, and every output path below is built by adding a
            // suffix to this one.
            string image = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            using (Bitmap bmp = new Bitmap(600, 160))
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font font = new Font(FontFamily.GenericSansSerif, 28))
            {
                // A new Bitmap starts out transparent, so it is cleared to white to give black
                // text on a plain background.
                g.Clear(Color.White);
                // The two strings are drawn at different heights, and the test expects each one
                // back as its own paragraph.
                g.DrawString("Hello world", font, Brushes.Black, 20, 20);
                g.DrawString("Second line here", font, Brushes.Black, 20, 90);
                bmp.Save(image, ImageFormat.Png);
            }
            // Appending .txt keeps the unique name and gives a file whose bytes are plain text,
            // not an image.
            string notImage = image + ".txt";
            File.WriteAllText(notImage, "not an image");

            Data data;
            using (var server = new StandInServer())
            {
                OcrGeneralRequest.ocr_general_url = "http://127.0.0.1:" + server.Port + "/ocr/general";
                // data.dataStr is reused by every writer below, so the service is called only once
                // for the real image.
                data = IFlyOcrUtil.parse(OcrGeneralRequest.Headers(image));
                OperateSaveFile.save2File(image, data.dataStr);
                // Assert.Throws matches exactly Exception, not a subclass, and the message must
                // begin with the code followed by a space.
                Assert.StartsWith("10107 ", Assert.Throws<Exception>(() => IFlyOcrUtil.parse(OcrGeneralRequest.Headers(notImage))).Message);
            }
            // The server is already disposed here, because the Word file was written before the
            // using block ended.
            using (var fs = File.OpenRead(image + "-文稿-识别结果.doc"))
            {
                // The paragraph list is a fixed heading followed by one paragraph per recognised
                // line.
                Assert.Equal(new[] { "1、识别结果", "Hello world", "Second line here" }, new XWPFDocument(fs).Paragraphs.Select(p => p.Text));
            }

            // PdfPage's image branch: one page after another through AppendPage2File.
            foreach (string ext in new[] { ".docx", ".txt" })
            {
                // Each extension gets a fresh file, and appending the same page twice shows
                // whether the second page lands after the first.
                OperateSaveFile.CreateFile(image + ext);
                OperateSaveFile.AppendPage2File(image + ext, data.dataStr);
                OperateSaveFile.AppendPage2File(image + ext, data.dataStr);
            }
            using (var doc = WordprocessingDocument.Open(image + ".docx", false))
            {
                // The .docx is read with OpenXml: four Text elements, one per line, with the two
                // pages in order.
                Assert.Equal(new[] { "Hello world", "Second line here", "Hello world", "Second line here" }, doc.MainDocumentPart.Document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.Text>().Select(t => t.Text));
            }
            // The last line of the first page and the first line of the second page are separated
            // by one blank line.
            Assert.Contains("Second line here\r\n\r\nHello world", File.ReadAllText(image + ".txt"));
        }
    }
}
