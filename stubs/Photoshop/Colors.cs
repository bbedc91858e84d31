// A plain stand-in for Adobe Photoshop's automation objects, used where Photoshop cannot run:
// the colour objects (SolidColor, its RGB form, HSBColor).
using System;
using System.Runtime.InteropServices;

namespace PhotoshopStandIn
{
    /// <summary>
    /// A colour of red, green and blue components from 0 to 255, as the stand-in keeps it.
    /// </summary>
    internal struct Rgb
    {
        public double R, G, B;

        public Rgb(double r, double g, double b)
        {
            R = r; G = g; B = b;
        }

        public static readonly Rgb White = new Rgb(255, 255, 255);

        public double this[int component]
        {
            get { return component == 0 ? R : component == 1 ? G : B; }
            set { if (component == 0) R = value; else if (component == 1) G = value; else B = value; }
        }

        /// <summary>The grey value Photoshop gives a colour pasted into one channel.</summary>
        public double Gray
        {
            get { return 0.299 * R + 0.587 * G + 0.114 * B; }
        }
    }

    [ComVisible(true), ProgId("Photoshop.SolidColor")]
    public sealed class SolidColor
    {
        private readonly RGBColor m_rgb = new RGBColor();

        /// <summary>The RGB form; setting its components changes this colour.</summary>
        public RGBColor RGB
        {
            get { return m_rgb; }
        }

        /// <summary>The HSB form, worked out from the RGB one; setting it sets the RGB one.</summary>
        public object HSB
        {
            get { return HSBColor.FromRgb(Value); }
            set { Value = ((HSBColor)value).ToRgb(); }
        }

        internal Rgb Value
        {
            get { return new Rgb(m_rgb.Red, m_rgb.Green, m_rgb.Blue); }
            set { m_rgb.Red = value.R; m_rgb.Green = value.G; m_rgb.Blue = value.B; }
        }
    }

    public sealed class RGBColor
    {
        public double Red { get; set; }
        public double Green { get; set; }
        public double Blue { get; set; }
    }

    /// <summary>
    /// Hue in degrees (0 to 360), saturation and brightness in percent (0 to 100).
    /// </summary>
    [ComVisible(true), ProgId("Photoshop.HSBColor")]
    public sealed class HSBColor
    {
        public double Hue { get; set; }
        public double Saturation { get; set; }
        public double Brightness { get; set; }

        internal Rgb ToRgb()
        {
            double v = Brightness / 100.0 * 255.0;
            double s = Saturation / 100.0;
            double h = ((Hue % 360.0) + 360.0) % 360.0 / 60.0;
            int sector = (int)Math.Floor(h);
            double f = h - sector;
            double p = v * (1 - s), q = v * (1 - s * f), t = v * (1 - s * (1 - f));
            switch (sector)
            {
                case 0: return new Rgb(v, t, p);
                case 1: return new Rgb(q, v, p);
                case 2: return new Rgb(p, v, t);
                case 3: return new Rgb(p, q, v);
                case 4: return new Rgb(t, p, v);
                default: return new Rgb(v, p, q);
            }
        }

        internal static HSBColor FromRgb(Rgb c)
        {
            double max = Math.Max(c.R, Math.Max(c.G, c.B));
            double min = Math.Min(c.R, Math.Min(c.G, c.B));
            double delta = max - min;
            double hue = 0;
            if (delta > 0)
            {
                if (max == c.R)
                    hue = 60 * (((c.G - c.B) / delta + 6) % 6);
                else if (max == c.G)
                    hue = 60 * ((c.B - c.R) / delta + 2);
                else
                    hue = 60 * ((c.R - c.G) / delta + 4);
            }
            return new HSBColor
            {
                Hue = hue,
                Saturation = max > 0 ? delta / max * 100.0 : 0,
                Brightness = max / 255.0 * 100.0
            };
        }
    }
}
