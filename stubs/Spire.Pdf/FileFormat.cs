// Stand-in for the Spire.Pdf library (not served): only the output formats the PDF page names;
// the conversion itself is done by system.convert.PdfUtil.
namespace Spire.Pdf
{
    public enum FileFormat { Docx, Doc, Txt, XLSX }
}
