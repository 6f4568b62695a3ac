// Plain stand-in of the host workbench: creates fonts by family name.
using System;
using System.Drawing;

namespace Siemens.Welrator.Hmi.Utah.Text
{
    /// <summary>Creates fonts; a family that is not installed falls back to the generic sans-serif family.</summary>
    public class FontGenerator
    {
        public static Font GenerateFont(string familyName, float emSize)
        {
            FontFamily family;
            try
            {
                family = new FontFamily(familyName);
            }
            catch (ArgumentException)
            {
                family = FontFamily.GenericSansSerif;
            }
            return new Font(family, emSize);
        }
    }
}
