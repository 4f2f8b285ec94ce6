// Stand-in for Steema TeeChart for .NET (WinForms), a licensed charting library that can't be had here.
// Steema.TeeChart.Drawing: pens, brushes, fonts, shadows and the graphics object handed to the draw events.
// Appearance values are stored and used only for plain GDI+ drawing.
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Steema.TeeChart.Drawing
{
    public enum BufferStyle { DoubleBuffer }

    public enum BevelStyles { None }

    /// <summary>The chart's drawing surface, passed to BeforeDraw and AfterDraw.</summary>
    public class Graphics3D
    {
        /// <summary>
        /// Unlike TeeChart's Graphics3D, which offers drawing methods such as Line, Rectangle and
        /// TextOut to the draw events, this stub holds only these settings and the GDI+ Graphics
        /// the chart draws with.
        /// </summary>
        public SmoothingMode SmoothingMode { get; set; } = SmoothingMode.AntiAlias;
        public BufferStyle BufferStyle { get; set; }
        internal Graphics Graphics { get; set; }
    }

    public class ChartPen
    {
        public Color Color { get; set; } = Color.Black;
        public int Width { get; set; } = 1;
        public DashStyle Style { get; set; } = DashStyle.Solid;
        public bool Visible { get; set; } = true;
        public bool UseStyling { get; set; } = true;
        /// <summary>0 (opaque) .. 100 (invisible).</summary>
        public int Transparency { get; set; }

        internal System.Drawing.Pen CreatePen(Color color)
        {
            int alpha = color.A * (100 - System.Math.Max(0, System.Math.Min(100, Transparency))) / 100;
            var pen = new System.Drawing.Pen(Color.FromArgb(alpha, color), System.Math.Max(1, Width));
            pen.DashStyle = Style;
            return pen;
        }

        internal System.Drawing.Pen CreatePen()
        {
            return CreatePen(Color);
        }
    }

    public class Gradient
    {
        public Color StartColor { get; set; } = Color.White;
        public Color MiddleColor { get; set; }
        public Color EndColor { get; set; } = Color.Yellow;
        public float SigmaFocus { get; set; }
        public float SigmaScale { get; set; }
        public bool UseMiddle { get; set; }
        public bool Visible { get; set; }
        public int Transparency { get; set; }
    }

    public class ChartBrush
    {
        public Color Color { get; set; } = Color.White;
        public bool Solid { get; set; } = true;
        public bool Visible { get; set; } = true;
        public Gradient Gradient { get; } = new Gradient();
    }

    public class Shadow
    {
        public bool Visible { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public ChartBrush Brush { get; } = new ChartBrush { Color = Color.DarkGray };
    }

    public class Bevel
    {
        public BevelStyles Inner { get; set; }
        public BevelStyles Outer { get; set; }
    }

    public class ImageBevel
    {
        public ChartBrush Brush { get; } = new ChartBrush { Color = Color.LightGray };
    }

    public class ChartFont
    {
        private string name = "Verdana";
        private float sizeFloat = 8;
        private bool bold;
        private Font font;

        internal ChartFont()
        {
            Brush.Color = Color.Black;
        }

        public ChartFont(Chart chart, Font font) : this()
        {
            name = font.Name;
            sizeFloat = font.SizeInPoints;
            bold = font.Bold;
        }

        public string Name { get { return name; } set { name = value; font = null; } }
        public float SizeFloat { get { return sizeFloat; } set { sizeFloat = value; font = null; } }
        public int Size { get { return (int)System.Math.Round(sizeFloat); } set { SizeFloat = value; } }
        public bool Bold { get { return bold; } set { bold = value; font = null; } }
        public Color Color { get { return Brush.Color; } set { Brush.Color = value; } }
        public ChartBrush Brush { get; } = new ChartBrush();
        public Shadow Shadow { get; } = new Shadow();

        internal Font DrawingFont
        {
            get
            {
                if (font == null)
                {
                    font = new Font(name, System.Math.Max(1f, sizeFloat), bold ? FontStyle.Bold : FontStyle.Regular);
                }
                return font;
            }
        }
    }
}
