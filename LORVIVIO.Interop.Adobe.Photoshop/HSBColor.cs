using System;
using Microsoft.CSharp.RuntimeBinder;

namespace LORVIVIO.Interop.Adobe.Photoshop
{

    /// <summary>
    /// Represents a Hue Saturation Brightness colour object
    /// </summary>
    public sealed class HSBColor : ComWrapper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HSBColor"/> class.
        /// </summary>
        /// <param name="obj">Obj.</param>
        public HSBColor(object obj)
            : base(obj)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HSBColor"/> class.
        /// </summary>
        public HSBColor()
        {
            // Needs the ProgID registered on this machine; if it is not, CreateObject throws.
            this.m_comObject = Microsoft.VisualBasic.Interaction.CreateObject("Photoshop.HSBColor");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HSBColor"/> class.
        /// </summary>
        /// <param name="brightness">Brightness.</param>
        /// <param name="hue">Hue.</param>
        /// <param name="saturation">Saturation.</param>
        public HSBColor(double brightness, double hue, double saturation)
        {
            // Builds a fresh COM colour, so this instance is not tied to any existing document
            // colour.
            this.m_comObject = Microsoft.VisualBasic.Interaction.CreateObject("Photoshop.HSBColor");
            m_comObject.Brightness = brightness;
            m_comObject.Hue = hue;
            m_comObject.Saturation = saturation;
        }

        /// <summary>
        /// Gets or sets the brightness.
        /// </summary>
        /// <value>The brightness.</value>
        public double Brightness
        {
            // The dynamic result is converted to double on return, so a non-numeric COM value
            // fails here rather than at the call site.
            get { return m_comObject.Brightness; }
            set { m_comObject.Brightness = value; }
        }

        /// <summary>
        /// Gets or sets the hue.
        /// </summary>
        /// <value>The hue.</value>
        public double Hue
        {
            get { return m_comObject.Hue; }
            set { m_comObject.Hue = value; }
        }

        /// <summary>
        /// Gets or sets the saturation.
        /// </summary>
        /// <value>The saturation.</value>
        public double Saturation
        {
            get { return m_comObject.Saturation; }
            set { m_comObject.Saturation = value; }
        }
    }
}
