namespace LORVIVIO.Interop.Adobe.Photoshop
{
    /// <summary>
    /// A colour, read and set as RGB or HSB.
    /// </summary>
    public sealed class SolidColor : ComWrapper
    {
        public SolidColor()
        {
            this.m_comObject = Microsoft.VisualBasic.Interaction.CreateObject("Photoshop.SolidColor");
        }

        public SolidColor(object solidColorComObject)
            : base(solidColorComObject)
        {
        }

        /// <summary>
        /// The RGB form of the colour; setting its components changes this colour.
        /// </summary>
        public RGBColor RGB
        {
            get { return new RGBColor(m_comObject.RGB); }
        }

        /// <summary>
        /// The HSB form of the colour.
        /// </summary>
        public HSBColor HSB
        {
            get { return new HSBColor(m_comObject.HSB); }
            set { m_comObject.HSB = value.ComObject; }
        }
    }

    /// <summary>
    /// The red, green and blue components (0 to 255) of a SolidColor.
    /// </summary>
    public sealed class RGBColor : ComWrapper
    {
        public RGBColor(object rgbColorComObject)
            : base(rgbColorComObject)
        {
        }

        public double Red
        {
            get { return m_comObject.Red; }
            set { m_comObject.Red = value; }
        }

        public double Green
        {
            get { return m_comObject.Green; }
            set { m_comObject.Green = value; }
        }

        public double Blue
        {
            get { return m_comObject.Blue; }
            set { m_comObject.Blue = value; }
        }
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
