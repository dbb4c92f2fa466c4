using System;
using System.IO;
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
        readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".doc");

        string[] Paragraphs()
        {
            using (var fs = File.OpenRead(path))
                return new XWPFDocument(fs).Paragraphs.Select(p => p.Text).ToArray();
        }

        string[] Texts()
        {
            using (var doc = WordprocessingDocument.Open(path, false))
                return doc.MainDocumentPart.Document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.Text>().Select(t => t.Text).ToArray();
        }

        [Fact]
        public void WordWriteThenWordAppend4Ocr_GiveTitleAndBlocks()
        {
            WordUtil.WordWrite(path, "a\r\n\r\nb");
            WordUtil.WordAppend4Ocr(path, "c\r\n\r\nd");

            Assert.Equal(new[] { "1、转写结果", "a", "b", "c", "d" }, Paragraphs());
        }

        [Theory]
        [InlineData("a\r\n\r\nb", new[] { "a" })]
        [InlineData("a\r\n\r\nb\r\n\r\n", new[] { "a", "b" })]
        public void AppendPageDocX_DropsLastBlock(string page, string[] written)
        {
            WordUtil.createDocX(path);
            WordUtil.appendPageDocX(path, page);

            Assert.Equal(written, Texts());
        }

        [Fact]
        public void CreateDocThenAppendPageDoc_GiveBlocks()
        {
            WordUtil.createDoc(path);
            Assert.Empty(Paragraphs());

            WordUtil.appendPageDoc(path, "x\r\n\r\ny");
            WordUtil.appendPageDoc(path, "z");

            Assert.Equal(new[] { "x", "y", "z" }, Paragraphs());
        }
    }
}
