// Stand-in for Steema TeeChart for .NET (WinForms), a licensed charting library that can't be had here.
// Steema.TeeChart.Export: draws the chart into a bitmap of the requested size and writes it to a stream
// as BMP, JPEG, PNG or a one-page PDF holding the JPEG.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;

namespace Steema.TeeChart.Export
{
    public class ChartExport
    {
        internal ChartExport(Chart chart)
        {
            Image = new ImageExports(chart);
        }

        public ImageExports Image { get; }
    }

    public class ImageExports
    {
        internal ImageExports(Chart chart)
        {
            Bitmap = new ImageExportFormat(chart, ImageFormat.Bmp);
            JPEG = new ImageExportFormat(chart, ImageFormat.Jpeg);
            PNG = new ImageExportFormat(chart, ImageFormat.Png);
            PDF = new ImageExportFormat(chart, null);
        }

        public ImageExportFormat Bitmap { get; }
        public ImageExportFormat JPEG { get; }
        public ImageExportFormat PNG { get; }
        public ImageExportFormat PDF { get; }
    }

    public class ImageExportFormat
    {
        private readonly Chart chart;
        private readonly ImageFormat format;

        internal ImageExportFormat(Chart chart, ImageFormat format)
        {
            this.chart = chart;
            this.format = format;
        }

        /// <summary>Width of the image; 0 takes the chart's width.</summary>
        public int Width { get; set; }
        /// <summary>Height of the image; 0 takes the chart's height.</summary>
        public int Height { get; set; }

        public void Save(Stream stream)
        {
            int width = Width > 0 ? Width : chart.Bounds.Width;
            int height = Height > 0 ? Height : chart.Bounds.Height;
            using (var bitmap = new System.Drawing.Bitmap(System.Math.Max(1, width), System.Math.Max(1, height)))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    chart.Draw(g, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
                }
                if (format != null)
                {
                    bitmap.Save(stream, format);
                }
                else
                {
                    SavePdf(stream, bitmap);
                }
            }
        }

        private static void SavePdf(Stream stream, System.Drawing.Bitmap bitmap)
        {
            byte[] jpeg;
            using (var ms = new MemoryStream())
            {
                bitmap.Save(ms, ImageFormat.Jpeg);
                jpeg = ms.ToArray();
            }
            string size = bitmap.Width.ToString(CultureInfo.InvariantCulture) + " " + bitmap.Height.ToString(CultureInfo.InvariantCulture);
            string content = "q " + bitmap.Width.ToString(CultureInfo.InvariantCulture) + " 0 0 " + bitmap.Height.ToString(CultureInfo.InvariantCulture) + " 0 0 cm /Im0 Do Q";
            var pdf = new MemoryStream();
            var offsets = new List<long>();
            Write(pdf, "%PDF-1.4\n");
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + size + "] /Resources << /XObject << /Im0 4 0 R >> >> /Contents 5 0 R >>",
                null,
                "<< /Length " + content.Length.ToString(CultureInfo.InvariantCulture) + " >>\nstream\n" + content + "\nendstream",
            };
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Position);
                Write(pdf, (i + 1).ToString(CultureInfo.InvariantCulture) + " 0 obj\n");
                if (objects[i] != null)
                {
                    Write(pdf, objects[i]);
                }
                else
                {
                    Write(pdf, "<< /Type /XObject /Subtype /Image /Width " + bitmap.Width.ToString(CultureInfo.InvariantCulture) + " /Height " + bitmap.Height.ToString(CultureInfo.InvariantCulture)
                        + " /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode /Length " + jpeg.Length.ToString(CultureInfo.InvariantCulture) + " >>\nstream\n");
                    pdf.Write(jpeg, 0, jpeg.Length);
                    Write(pdf, "\nendstream");
                }
                Write(pdf, "\nendobj\n");
            }
            long xref = pdf.Position;
            Write(pdf, "xref\n0 " + (objects.Length + 1).ToString(CultureInfo.InvariantCulture) + "\n0000000000 65535 f \n");
            foreach (long offset in offsets)
            {
                Write(pdf, offset.ToString("D10", CultureInfo.InvariantCulture) + " 00000 n \n");
            }
            Write(pdf, "trailer\n<< /Size " + (objects.Length + 1).ToString(CultureInfo.InvariantCulture) + " /Root 1 0 R >>\nstartxref\n" + xref.ToString(CultureInfo.InvariantCulture) + "\n%%EOF\n");
            pdf.WriteTo(stream);
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
