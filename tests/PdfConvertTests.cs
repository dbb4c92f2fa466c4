/*
 * Builds a two-page text PDF with PdfPig and repeats the conversion steps: count the pages, split
 * into ceil(pages / pdf2wordPages) parts, convert each part with PdfUtil.ConvertFormat, then read
 * the results with OpenXml, NPOI or plain text. The Word and Excel checks expect a single part, so
 * they rely on pdf2wordPages being at least 2. The txt parts are joined with TxtUtil.merget. A
 * file that is not a PDF must make PageCount throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DazzleUI2.Demo.config;
using DocumentFormat.OpenXml.Packaging;
using NPOI.XSSF.UserModel;
using Spire.Pdf;
using system.convert;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// PdfPage's text-PDF conversion: the page count, the split into parts of pdf2wordPages pages,
    /// ConvertFormat of each part, then the merge (TxtUtil for txt; one part is the result itself).
    /// </summary>
    public class PdfConvertTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every run gets its own folder, created at
        /// the start of the test.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "pdf-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Returns the converted paths in part order. Parts are named saveType plus index, so calls
        /// with different types never overwrite each other's files.
        /// </summary>
        List<string> SplitAndConvert(string pdf, string saveType, FileFormat ff)
        {
            int pages = PdfUtil.PageCount(pdf);
            // Rounds up: 5 pages with 2 per part gives 2, plus 1 for the remainder, so 3 parts; 2
            // pages with 2 per part gives exactly 1.
            int fileNum = pages / ConfigMy.pdf2wordPages;
            if (pages % ConfigMy.pdf2wordPages > 0)
            {
                fileNum += 1;
            }
            List<string> toPaths = new List<string>();
            for (int i = 0; i < fileNum; i++)
            {
                toPaths.Add(Path.Combine(dir, saveType + i + ".pdf"));
            }
            PdfUtil.SplitterPdf(pdf, toPaths, fileNum, pages);
            List<string> converted = new List<string>();
            foreach (string s in toPaths)
            {
                // Swaps the text after the last dot: dir/docx0.pdf becomes dir/docx0.docx.
                string convFileName = s.Substring(0, s.LastIndexOf(".") + 1) + saveType;
                PdfUtil.ConvertFormat(s, convFileName, ff);
                converted.Add(convFileName);
            }
            return converted;
        }

        [Fact]
        public void TwoPageTextPdf_EachOutputHoldsBothPagesInOrder_NotAPdfFails()
        {
            Directory.CreateDirectory(dir);
            string pdf = Path.Combine(dir, "two.pdf");
            PdfDocumentBuilder builder = new PdfDocumentBuilder();
            // A Standard 14 font puts real text on the page, so the converter has text to extract.
            PdfDocumentBuilder.AddedFont font = builder.AddStandard14Font(Standard14Font.Helvetica);
            // Both pages put their line at the same point, so the order in the output can come
            // only from page order.
            builder.AddPage(PageSize.A4).AddText("first page", 12, new PdfPoint(50, 700), font);
            builder.AddPage(PageSize.A4).AddText("second page", 12, new PdfPoint(50, 700), font);
            File.WriteAllBytes(pdf, builder.Build());

            List<string> docx = SplitAndConvert(pdf, "docx", FileFormat.Docx);
            Assert.Single(docx);
            using (WordprocessingDocument word = WordprocessingDocument.Open(docx[0], false))
            {
                // Empty Text elements are dropped so that only the two page strings are compared,
                // in order.
                Assert.Equal(new[] { "first page", "second page" }, word.MainDocumentPart.Document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.Text>().Select(t => t.Text).Where(t => t != ""));
            }

            string txt = Path.Combine(dir, "result.txt");
            TxtUtil.merget(SplitAndConvert(pdf, "txt", FileFormat.Txt), txt);
            Assert.Equal(new[] { "first page", "second page" }, File.ReadAllLines(txt).Where(l => l != ""));

            List<string> xlsx = SplitAndConvert(pdf, "xlsx", FileFormat.XLSX);
            Assert.Single(xlsx);
            using (FileStream fs = File.OpenRead(xlsx[0]))
            {
                XSSFWorkbook wb = new XSSFWorkbook(fs);
                // The Excel output is read as one sheet per page, with each page's text in the
                // first cell.
                Assert.Equal("first page", wb.GetSheetAt(0).GetRow(0).GetCell(0).StringCellValue);
                Assert.Equal("second page", wb.GetSheetAt(1).GetRow(0).GetCell(0).StringCellValue);
            }

            string notPdf = Path.Combine(dir, "not.pdf");
            File.WriteAllText(notPdf, "not a pdf");
            // ThrowsAny accepts any exception type, including subclasses.
            Assert.ThrowsAny<Exception>(() => PdfUtil.PageCount(notPdf));
        }
    }
}
