/*
 * Takes the HTML's text with HtmlAgilityPack and splits it into trimmed, non-empty lines. Each
 * line is cut into chunks of at most 95 characters. PdfSharpCore then draws one chunk per row and
 * starts a new page when a row passes the bottom margin. The document is saved to memory and
 * returned as bytes.
 */
using System.IO;
using System.Linq;
using HtmlAgilityPack;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace IXNEVAN.SSP.Module.SelfService.Services.PdfGenerator
{
    /// <summary>
    /// A PDF of the HTML's text, one line of text a line, on as many A4 pages as it needs.
    /// </summary>
    public class PdfGeneratorService : IPdfGeneratorService
    {
        private const double Margin = 40;
        private const int CharactersPerLine = 95;

        public byte[] generatePdfFromHtml(string html)
        {
            var htmlDocument = new HtmlDocument();
            htmlDocument.LoadHtml(html);
            var text = HtmlEntity.DeEntitize(htmlDocument.DocumentNode.InnerText);

            // Ceiling division: a 200-character line gives (200+94)/95 = 3 chunks, of 95, 95 and
            // 10 characters. Trim also strips the carriage return left by CRLF text.
            var lines = text.Split('\n').Select(x => x.Trim()).Where(x => x.Length > 0)
                .SelectMany(x => Enumerable.Range(0, (x.Length + CharactersPerLine - 1) / CharactersPerLine)
                    .Select(i => x.Substring(i * CharactersPerLine, System.Math.Min(CharactersPerLine, x.Length - i * CharactersPerLine))));

            using (var document = new PdfDocument())
            {
                var font = new XFont("DejaVu Sans", 10);
                XGraphics graphics = null;
                double y = 0;
                foreach (var line in lines)
                {
                    // graphics is null only before the first chunk, which opens page one. After
                    // that, a new page starts once y has passed the page height minus the margin.
                    if (graphics == null || y > graphics.PageSize.Height - Margin)
                    {
                        graphics?.Dispose();
                        graphics = XGraphics.FromPdfPage(document.AddPage());
                        y = Margin;
                    }
                    graphics.DrawString(line, font, XBrushes.Black, Margin, y);
                    y += font.GetHeight() * 1.2;
                }
                // Text with no lines still yields a valid one-page PDF.
                if (graphics == null)
                {
                    document.AddPage();
                }
                graphics?.Dispose();

                using (var stream = new MemoryStream())
                {
                    document.Save(stream);
                    return stream.ToArray();
                }
            }
        }
    }
}
