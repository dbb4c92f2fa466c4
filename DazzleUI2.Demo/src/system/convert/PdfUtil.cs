/*
 * PDF helpers built on several libraries. The document type opened with PdfDocument.Open handles
 * counting, splitting and text extraction; Tabula finds tables for the xlsx path and NPOI writes
 * the workbook; OpenXml writes docx; WordClass's RTF header and escaping produce .doc; and
 * PDFtoImage renders pages to jpg. Each method opens its source itself and closes it before
 * returning. Page numbers are 1-based in the Open-based calls and 0-based in the PDFtoImage calls.
 */
using DazzleUI2.Demo.config;
using DocumentFormat.OpenXml.Packaging;
using NPOI.XSSF.UserModel;
using PDFtoImage;
using Spire.Pdf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tabula;
using Tabula.Extractors;
using UglyToad.PdfPig;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;
using UglyToad.PdfPig.Writer;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace system.convert
{
    /// <summary>
    /// PDF 的页数、切分、转换（按页取文字写成 docx/doc/txt，按页取表格写成 xlsx）和转图片
    /// </summary>
    public static class PdfUtil
    {
        public static int PageCount(string pdfPath)
        {
            using (PdfDocument doc = PdfDocument.Open(pdfPath))
            {
                return doc.NumberOfPages;
            }
        }

        /// <summary>
        /// 每 pdf2wordPages 页切成一份，第 i 份写到 toPaths[i]
        /// </summary>
        public static void SplitterPdf(string pdfPath, List<string> toPaths, int fileNum, int pageCount)
        {
            using (PdfDocument doc = PdfDocument.Open(pdfPath))
            {
                for (int i = 0; i < fileNum; i++)
                {
                    PdfDocumentBuilder builder = new PdfDocumentBuilder();
                    // Part i takes pages i*n+1 through min((i+1)*n, pageCount), where n is
                    // ConfigMy.pdf2wordPages. For example, n 10, pageCount 23 and fileNum 3 give
                    // pages 1-10, 11-20 and 21-23. toPaths is indexed directly, so it needs at
                    // least fileNum entries.
                    int last = Math.Min((i + 1) * ConfigMy.pdf2wordPages, pageCount);
                    for (int p = i * ConfigMy.pdf2wordPages + 1; p <= last; p++)
                    {
                        builder.AddPage(doc, p);
                    }
                    // Each part is built fully in memory and written in one call, replacing any
                    // existing file.
                    File.WriteAllBytes(toPaths[i], builder.Build());
                }
            }
        }

        public static void ConvertFormat(string fromPdf, string toFile, FileFormat ff)
        {
            using (PdfDocument doc = PdfDocument.Open(fromPdf))
            {
                if (ff == FileFormat.XLSX)
                {
                    //每页一个工作表
                    XSSFWorkbook wb = new XSSFWorkbook();
                    for (int p = 1; p <= doc.NumberOfPages; p++)
                    {
                        // Sheets are named by page number. r restarts on each page but keeps
                        // counting across all tables on that page, so the tables stack with no gap
                        // rows.
                        var sheet = wb.CreateSheet(p.ToString());
                        int r = 0;
                        PageArea page = ObjectExtractor.Extract(doc, p);
                        // Basic extraction uses the page's vertical rulings as column hints; a
                        // page where no table is found gets an empty sheet.
                        foreach (Table table in new BasicExtractionAlgorithm(page.VerticalRulings).Extract(page))
                        {
                            foreach (var cells in table.Rows)
                            {
                                var row = sheet.CreateRow(r++);
                                for (int c = 0; c < cells.Count; c++)
                                {
                                    // Each cell's text is trimmed and stored as a string in the
                                    // column matching its position in the row.
                                    row.CreateCell(c).SetCellValue(cells[c].GetText().Trim());
                                }
                            }
                        }
                    }
                    using (FileStream fs = File.Create(toFile))
                    {
                        wb.Write(fs);
                    }
                    // Returns early so the text extraction below runs only for the text formats.
                    return;
                }
                //每页的文字行
                List<string[]> pages = doc.GetPages().Select(page => ContentOrderTextExtractor.GetText(page).Replace("\r", "").Split('\n')).ToList();
                // The page lines above come from removing carriage returns before splitting on \n;
                // for example, "a\r\nb" becomes the lines a and b, with no stray \r.
                if (ff == FileFormat.Txt)
                {
                    // Each page's lines are followed by one empty line, so pages are separated by
                    // a blank line and the file ends with one.
                    File.WriteAllLines(toFile, pages.SelectMany(lines => lines.Concat(new[] { "" })));
                }
                else if (ff == FileFormat.Doc)
                {
                    // Lines become escaped RTF paragraphs, pages are joined with a page break, and
                    // the final brace closes the group opened in RtfHead. WordClass.InsertMerge
                    // depends on this shape when it merges files.
                    File.WriteAllText(toFile, WordClass.RtfHead + string.Join("\\page\n", pages.Select(lines => string.Concat(lines.Select(l => WordClass.RtfEscape(l) + "\\par\n")))) + "}");
                }
                else
                {
                    using (WordprocessingDocument word = WordprocessingDocument.Create(toFile, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                    {
                        W.Body body = new W.Body();
                        for (int i = 0; i < pages.Count; i++)
                        {
                            // A page break goes before every page except the first, so the
                            // document has no leading empty page.
                            if (i > 0)
                            {
                                body.Append(new W.Paragraph(new W.Run(new W.Break() { Type = W.BreakValues.Page })));
                            }
                            foreach (string line in pages[i])
                            {
                                // Preserve keeps leading and trailing spaces in each line instead
                                // of letting them collapse.
                                body.Append(new W.Paragraph(new W.Run(new W.Text(line) { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve })));
                            }
                        }
                        // The main part is added once the body is complete, and disposing the
                        // package at the end of the using writes it out.
                        word.AddMainDocumentPart().Document = new W.Document(body);
                    }
                }
            }
        }

        /// <summary>
        /// 每页存成一张 jpg，放在 pdf 旁边，按页序返回路径
        /// </summary>
        public static List<string> Pdf2Img(string pdfPath, int partIndex)
        {
            List<string> imgs = new List<string>();
            byte[] pdf = File.ReadAllBytes(pdfPath);
            // Pages are counted from the in-memory bytes, so the same buffer drives every render.
            int count = Conversion.GetPageCount(pdf);
            for (int i = 0; i < count; i++)
            {
                // Images are saved beside the source and named partIndex-page; for example, part 2
                // page 0 becomes 2-0.jpg. Different parts therefore do not collide in one folder,
                // while a repeated partIndex overwrites earlier images.
                string img = Path.Combine(Path.GetDirectoryName(pdfPath), partIndex + "-" + i + ".jpg");
                // Rendered at 200 DPI; the page index i is zero-based here.
                Conversion.SaveJpeg(img, pdf, i, options: new RenderOptions(Dpi: 200));
                imgs.Add(img);
            }
            return imgs;
        }
    }
}
