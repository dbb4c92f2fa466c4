/*
 * Calls WordUtil's .doc and .docx writers on one temp path per test and reads the paragraphs back
 * with NPOI (Paragraphs) or OpenXml (Texts). Store rewrites the package with uncompressed entries,
 * so WordUtil's next write is smaller than the file on disk. The two ShorterRewrite tests then
 * check that only the new content can be read. The other tests fix the heading, the split on blank
 * lines, and appends after createDoc and createDocX.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using DazzleUI2.Demo.util;
using DocumentFormat.OpenXml.Packaging;
using NPOI.XWPF.UserModel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// WordUtil as the result writers call it: paragraphs are read back from the written files.
    /// </summary>
    public class WordUtilTests
    {
        /// <summary>
        /// The file has a .doc name, but it is read as an OOXML package by both readers.
        /// </summary>
        readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".doc");

        /// <summary>
        /// NPOI's body paragraphs, including empty ones, in document order.
        /// </summary>
        string[] Paragraphs()
        {
            using (var fs = File.OpenRead(path))
                return new XWPFDocument(fs).Paragraphs.Select(p => p.Text).ToArray();
        }

        /// <summary>
        /// Every Text element in the body, in document order across paragraphs.
        /// </summary>
        string[] Texts()
        {
            using (var doc = WordprocessingDocument.Open(path, false))
                return doc.MainDocumentPart.Document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.Text>().Select(t => t.Text).ToArray();
        }

        /// <summary>Repacks the file without compression, as some writers save it, so a rewrite of it comes out shorter.</summary>
        void Store()
        {
            // The whole file is read into memory first, because File.Create on the next line
            // truncates the same path.
            using (var from = new ZipArchive(new MemoryStream(File.ReadAllBytes(path))))
            using (var to = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(File.Create(path)))
            {
                // Level 0 stores entries without compressing them, which makes the repacked file
                // larger than the writer's output.
                to.SetLevel(0);
                foreach (var e in from.Entries)
                {
                    // Only entry names and contents are copied, in their original order.
                    to.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry(e.FullName));
                    using (var s = e.Open())
                        s.CopyTo(to);
                }
            }
        }

        [Fact]
        public void WordAppend4Ocr_ShorterRewrite_LeavesNoOldBytes()
        {
            WordUtil.WordWrite(path, "a");
            Store();
            WordUtil.WordAppend4Ocr(path, "b");

            // WordWrite writes the heading and "a", and the append adds "b" after them.
            Assert.Equal(new[] { "1、转写结果", "a", "b" }, Texts());
        }

        [Fact]
        public void AppendPageDoc_ShorterRewrite_LeavesNoOldBytes()
        {
            WordUtil.createDoc(path);
            WordUtil.appendPageDoc(path, "a");
            Store();
            WordUtil.appendPageDoc(path, "b");

            Assert.Equal(new[] { "a", "b" }, Texts());
        }

        [Fact]
        public void WordWriteThenWordAppend4Ocr_GiveTitleAndBlocks()
        {
            WordUtil.WordWrite(path, "a\r\n\r\nb");
            WordUtil.WordAppend4Ocr(path, "c\r\n\r\nd");

            // Each call splits its text on the blank line, so each block becomes its own paragraph
            // after the heading.
            Assert.Equal(new[] { "1、转写结果", "a", "b", "c", "d" }, Paragraphs());
        }

        [Theory]
        [InlineData("a\r\n\r\nb", new[] { "a", "b" })]
        [InlineData("a\r\n\r\nb\r\n\r\n", new[] { "a", "b", "" })]
        public void AppendPageDocX_WritesEveryBlock(string page, string[] written)
        {
            WordUtil.createDocX(path);
            WordUtil.appendPageDocX(path, page);

            Assert.Equal(written, Texts());
        }

        [Fact]
        public void CreateDocThenAppendPageDoc_GiveBlocks()
        {
            WordUtil.createDoc(path);
            // createDoc gives a document with no paragraphs.
            Assert.Empty(Paragraphs());

            WordUtil.appendPageDoc(path, "x\r\n\r\ny");
            WordUtil.appendPageDoc(path, "z");

            Assert.Equal(new[] { "x", "y", "z" }, Paragraphs());
        }
    }
}
